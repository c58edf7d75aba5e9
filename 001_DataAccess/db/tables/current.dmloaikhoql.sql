CREATE TABLE IF NOT EXISTS current.dmloaikhoql ();
ALTER TABLE current.dmloaikhoql ADD COLUMN IF NOT EXISTS kho varchar;
ALTER TABLE current.dmloaikhoql ADD COLUMN IF NOT EXISTS diengiai varchar;
