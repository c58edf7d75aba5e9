CREATE TABLE IF NOT EXISTS current.nhatky ();
ALTER TABLE current.nhatky ADD COLUMN IF NOT EXISTS taikhoan varchar;
ALTER TABLE current.nhatky ADD COLUMN IF NOT EXISTS tenmay varchar;
ALTER TABLE current.nhatky ADD COLUMN IF NOT EXISTS module varchar;
ALTER TABLE current.nhatky ADD COLUMN IF NOT EXISTS tacvu varchar;
ALTER TABLE current.nhatky ADD COLUMN IF NOT EXISTS noidung varchar;
ALTER TABLE current.nhatky ADD COLUMN IF NOT EXISTS ngaygio timestamp;
