CREATE TABLE IF NOT EXISTS current.dmtgtv ();
ALTER TABLE current.dmtgtv ADD COLUMN IF NOT EXISTS matgtv varchar;
ALTER TABLE current.dmtgtv ADD COLUMN IF NOT EXISTS diengiai varchar;
