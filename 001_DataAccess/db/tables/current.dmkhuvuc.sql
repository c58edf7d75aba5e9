CREATE TABLE IF NOT EXISTS current.dmkhuvuc ();
ALTER TABLE current.dmkhuvuc ADD COLUMN IF NOT EXISTS makv varchar;
ALTER TABLE current.dmkhuvuc ADD COLUMN IF NOT EXISTS tenkv varchar;
ALTER TABLE current.dmkhuvuc ADD COLUMN IF NOT EXISTS loai numeric;
