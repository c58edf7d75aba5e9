CREATE TABLE IF NOT EXISTS current.dmtinh ();
ALTER TABLE current.dmtinh ADD COLUMN IF NOT EXISTS matinh varchar;
ALTER TABLE current.dmtinh ADD COLUMN IF NOT EXISTS tentinh varchar;
