CREATE TABLE IF NOT EXISTS current.dmplbenh ();
ALTER TABLE current.dmplbenh ADD COLUMN IF NOT EXISTS mapl varchar;
ALTER TABLE current.dmplbenh ADD COLUMN IF NOT EXISTS tenpl varchar;
