CREATE TABLE IF NOT EXISTS current.pskhamha ();
ALTER TABLE current.pskhamha ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.pskhamha ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.pskhamha ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.pskhamha ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.pskhamha ADD COLUMN IF NOT EXISTS ketluan_plaintext varchar;
