CREATE TABLE IF NOT EXISTS current.dmnoigt ();
ALTER TABLE current.dmnoigt ADD COLUMN IF NOT EXISTS manoigt varchar;
ALTER TABLE current.dmnoigt ADD COLUMN IF NOT EXISTS noigt varchar;
