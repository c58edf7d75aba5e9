CREATE TABLE IF NOT EXISTS current.congno ();
ALTER TABLE current.congno ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.congno ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.congno ADD COLUMN IF NOT EXISTS thu numeric;
ALTER TABLE current.congno ADD COLUMN IF NOT EXISTS chi numeric;
ALTER TABLE current.congno ADD COLUMN IF NOT EXISTS tamung numeric;
ALTER TABLE current.congno ADD COLUMN IF NOT EXISTS psno numeric;
ALTER TABLE current.congno ADD COLUMN IF NOT EXISTS xoa numeric;
