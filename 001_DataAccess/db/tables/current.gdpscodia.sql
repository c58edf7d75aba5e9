CREATE TABLE IF NOT EXISTS current.gdpscodia ();
ALTER TABLE current.gdpscodia ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.gdpscodia ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.gdpscodia ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.gdpscodia ADD COLUMN IF NOT EXISTS stt integer;
ALTER TABLE current.gdpscodia ADD COLUMN IF NOT EXISTS noidung varchar;
