CREATE TABLE IF NOT EXISTS current.dmsinhhoat ();
ALTER TABLE current.dmsinhhoat ADD COLUMN IF NOT EXISTS id integer;
ALTER TABLE current.dmsinhhoat ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dmsinhhoat ADD COLUMN IF NOT EXISTS sinhhoat varchar;
ALTER TABLE current.dmsinhhoat ADD COLUMN IF NOT EXISTS stt integer;
