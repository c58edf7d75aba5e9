CREATE TABLE IF NOT EXISTS current.dmdiadiem ();
ALTER TABLE current.dmdiadiem ADD COLUMN IF NOT EXISTS madd varchar;
ALTER TABLE current.dmdiadiem ADD COLUMN IF NOT EXISTS tendd varchar;
