CREATE TABLE IF NOT EXISTS current.dmdantoc ();
ALTER TABLE current.dmdantoc ADD COLUMN IF NOT EXISTS madt varchar;
ALTER TABLE current.dmdantoc ADD COLUMN IF NOT EXISTS tendt varchar;
