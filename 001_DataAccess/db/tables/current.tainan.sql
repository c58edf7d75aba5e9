CREATE TABLE IF NOT EXISTS current.tainan ();
ALTER TABLE current.tainan ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.tainan ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.tainan ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.tainan ADD COLUMN IF NOT EXISTS ravien numeric;
ALTER TABLE current.tainan ADD COLUMN IF NOT EXISTS noitru numeric;
