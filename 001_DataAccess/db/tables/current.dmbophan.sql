CREATE TABLE IF NOT EXISTS current.dmbophan ();
ALTER TABLE current.dmbophan ADD COLUMN IF NOT EXISTS mabp varchar;
ALTER TABLE current.dmbophan ADD COLUMN IF NOT EXISTS tenbp varchar;
