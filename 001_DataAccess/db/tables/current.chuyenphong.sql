CREATE TABLE IF NOT EXISTS current.chuyenphong ();
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS ketthuc numeric;
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS madvn varchar;
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS mapn varchar;
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS maba varchar;
