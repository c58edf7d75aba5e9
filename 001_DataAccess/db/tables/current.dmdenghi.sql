CREATE TABLE IF NOT EXISTS current.dmdenghi ();
ALTER TABLE current.dmdenghi ADD COLUMN IF NOT EXISTS id integer;
ALTER TABLE current.dmdenghi ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dmdenghi ADD COLUMN IF NOT EXISTS denghi varchar;
ALTER TABLE current.dmdenghi ADD COLUMN IF NOT EXISTS stt integer;
