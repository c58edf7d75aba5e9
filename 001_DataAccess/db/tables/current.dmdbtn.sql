CREATE TABLE IF NOT EXISTS current.dmdbtn ();
ALTER TABLE current.dmdbtn ADD COLUMN IF NOT EXISTS madb varchar;
ALTER TABLE current.dmdbtn ADD COLUMN IF NOT EXISTS tendb varchar;
