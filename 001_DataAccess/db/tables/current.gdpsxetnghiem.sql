CREATE TABLE IF NOT EXISTS current.gdpsxetnghiem ();
ALTER TABLE current.gdpsxetnghiem ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.gdpsxetnghiem ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.gdpsxetnghiem ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.gdpsxetnghiem ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gdpsxetnghiem ADD COLUMN IF NOT EXISTS noidung varchar;
