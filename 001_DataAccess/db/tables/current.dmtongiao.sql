CREATE TABLE IF NOT EXISTS current.dmtongiao ();
ALTER TABLE current.dmtongiao ADD COLUMN IF NOT EXISTS matg varchar;
ALTER TABLE current.dmtongiao ADD COLUMN IF NOT EXISTS tentg varchar;
