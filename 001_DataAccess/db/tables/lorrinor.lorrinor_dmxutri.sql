CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_dmxutri ();
ALTER TABLE lorrinor.lorrinor_dmxutri ADD COLUMN IF NOT EXISTS maxutri varchar;
ALTER TABLE lorrinor.lorrinor_dmxutri ADD COLUMN IF NOT EXISTS tenxutri varchar;
