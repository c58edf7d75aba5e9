CREATE TABLE IF NOT EXISTS current.dmcapdo ();
ALTER TABLE current.dmcapdo ADD COLUMN IF NOT EXISTS capdo varchar;
ALTER TABLE current.dmcapdo ADD COLUMN IF NOT EXISTS diengiai varchar;
