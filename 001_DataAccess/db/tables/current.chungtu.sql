CREATE TABLE IF NOT EXISTS current.chungtu ();
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS sohd varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS soctnb varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS tutruc varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS toatutruc numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS thangkt varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS namkt varchar;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS noitru numeric;
