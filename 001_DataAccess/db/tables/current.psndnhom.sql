CREATE TABLE IF NOT EXISTS current.psndnhom ();
ALTER TABLE current.psndnhom ADD COLUMN IF NOT EXISTS taikhoan varchar;
ALTER TABLE current.psndnhom ADD COLUMN IF NOT EXISTS manhom integer;
