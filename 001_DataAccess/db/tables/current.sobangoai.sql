CREATE TABLE IF NOT EXISTS current.sobangoai ();
ALTER TABLE current.sobangoai ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.sobangoai ADD COLUMN IF NOT EXISTS tam boolean;
ALTER TABLE current.sobangoai ADD COLUMN IF NOT EXISTS dacap boolean;
