CREATE TABLE IF NOT EXISTS current.chungtu ();
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS makh varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS kyhieu varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS muangoai numeric;
