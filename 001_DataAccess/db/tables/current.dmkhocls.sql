CREATE TABLE IF NOT EXISTS current.dmkhocls ();
ALTER TABLE current.dmkhocls ADD COLUMN IF NOT EXISTS kho varchar;
ALTER TABLE current.dmkhocls ADD COLUMN IF NOT EXISTS diengiai varchar;
