CREATE TABLE IF NOT EXISTS current.dmnhomsp ();
ALTER TABLE current.dmnhomsp ADD COLUMN IF NOT EXISTS manhom varchar;
ALTER TABLE current.dmnhomsp ADD COLUMN IF NOT EXISTS tennhom varchar;
