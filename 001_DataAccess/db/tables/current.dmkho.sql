CREATE TABLE IF NOT EXISTS current.dmkho ();
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS bhyt numeric;
