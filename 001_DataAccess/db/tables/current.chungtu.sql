CREATE TABLE IF NOT EXISTS current.chungtu ();
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS makh varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS ngayuong numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS thangkt varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS namkt varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS sohd varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS kqcdoan varchar;
