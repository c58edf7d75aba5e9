CREATE TABLE IF NOT EXISTS current.pskhodb ();
ALTER TABLE current.pskhodb ADD COLUMN IF NOT EXISTS madt varchar;
ALTER TABLE current.pskhodb ADD COLUMN IF NOT EXISTS makho varchar;
ALTER TABLE current.pskhodb ADD COLUMN IF NOT EXISTS noitru numeric;
