CREATE TABLE IF NOT EXISTS current.tamthan ();
ALTER TABLE current.tamthan ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.tamthan ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.tamthan ADD COLUMN IF NOT EXISTS cdtamthan varchar;
ALTER TABLE current.tamthan ADD COLUMN IF NOT EXISTS manv varchar;
