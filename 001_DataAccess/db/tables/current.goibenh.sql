CREATE TABLE IF NOT EXISTS current.goibenh ();
ALTER TABLE current.goibenh ADD COLUMN IF NOT EXISTS oid serial;
ALTER TABLE current.goibenh ADD COLUMN IF NOT EXISTS sott numeric;
ALTER TABLE current.goibenh ADD COLUMN IF NOT EXISTS sophong numeric;
ALTER TABLE current.goibenh ADD COLUMN IF NOT EXISTS loaphat numeric;
