CREATE TABLE IF NOT EXISTS current.psdangky ();
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS tuoi numeric;
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS dvttuoi numeric;
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS mathe varchar;
