CREATE TABLE IF NOT EXISTS current.dmnntn ();
ALTER TABLE current.dmnntn ADD COLUMN IF NOT EXISTS mann varchar;
ALTER TABLE current.dmnntn ADD COLUMN IF NOT EXISTS diengiai varchar;
