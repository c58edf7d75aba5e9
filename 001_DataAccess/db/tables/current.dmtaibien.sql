CREATE TABLE IF NOT EXISTS current.dmtaibien ();
ALTER TABLE current.dmtaibien ADD COLUMN IF NOT EXISTS matb varchar;
ALTER TABLE current.dmtaibien ADD COLUMN IF NOT EXISTS tentb varchar;
