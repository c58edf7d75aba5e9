CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_gdxutri ();
ALTER TABLE lorrinor.lorrinor_gdxutri ADD COLUMN IF NOT EXISTS id serial;
ALTER TABLE lorrinor.lorrinor_gdxutri ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE lorrinor.lorrinor_gdxutri ADD COLUMN IF NOT EXISTS mabenhan varchar;
ALTER TABLE lorrinor.lorrinor_gdxutri ADD COLUMN IF NOT EXISTS maxutri varchar;
ALTER TABLE lorrinor.lorrinor_gdxutri ADD COLUMN IF NOT EXISTS tungay date;
ALTER TABLE lorrinor.lorrinor_gdxutri ADD COLUMN IF NOT EXISTS denngay date;
ALTER TABLE lorrinor.lorrinor_gdxutri ADD COLUMN IF NOT EXISTS maphacdo varchar;
ALTER TABLE lorrinor.lorrinor_gdxutri ADD COLUMN IF NOT EXISTS malydo varchar;
