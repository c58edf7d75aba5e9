CREATE TABLE IF NOT EXISTS current.thuchi ();
ALTER TABLE current.thuchi ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.thuchi ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.thuchi ADD COLUMN IF NOT EXISTS chuyenptluu varchar;
ALTER TABLE current.thuchi ADD COLUMN IF NOT EXISTS noitru numeric;
ALTER TABLE current.thuchi ADD COLUMN IF NOT EXISTS xoa numeric;
