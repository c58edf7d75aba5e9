CREATE TABLE IF NOT EXISTS current.dmxutri ();
ALTER TABLE current.dmxutri ADD COLUMN IF NOT EXISTS maxt varchar;
ALTER TABLE current.dmxutri ADD COLUMN IF NOT EXISTS tenxt varchar;
ALTER TABLE current.dmxutri ADD COLUMN IF NOT EXISTS loai varchar;
