CREATE TABLE IF NOT EXISTS current.mahoack917 ();
ALTER TABLE current.mahoack917 ADD COLUMN IF NOT EXISTS mack varchar;
ALTER TABLE current.mahoack917 ADD COLUMN IF NOT EXISTS tenck varchar;
