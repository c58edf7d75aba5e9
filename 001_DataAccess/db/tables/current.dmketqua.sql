CREATE TABLE IF NOT EXISTS current.dmketqua ();
ALTER TABLE current.dmketqua ADD COLUMN IF NOT EXISTS makq varchar;
ALTER TABLE current.dmketqua ADD COLUMN IF NOT EXISTS tenkq varchar;
