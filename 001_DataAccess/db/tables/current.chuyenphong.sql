CREATE TABLE IF NOT EXISTS current.chuyenphong ();
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS maba varchar;
