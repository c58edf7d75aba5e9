CREATE TABLE IF NOT EXISTS current.psphanluong ();
ALTER TABLE current.psphanluong ADD COLUMN IF NOT EXISTS makv varchar;
ALTER TABLE current.psphanluong ADD COLUMN IF NOT EXISTS trangthai numeric;
ALTER TABLE current.psphanluong ADD COLUMN IF NOT EXISTS ngaylamviec timestamp;
