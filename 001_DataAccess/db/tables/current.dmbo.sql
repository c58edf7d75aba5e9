CREATE TABLE IF NOT EXISTS current.dmbo ();
ALTER TABLE current.dmbo ADD COLUMN IF NOT EXISTS mabo varchar;
ALTER TABLE current.dmbo ADD COLUMN IF NOT EXISTS tenbo varchar;
ALTER TABLE current.dmbo ADD COLUMN IF NOT EXISTS madvhd varchar;
