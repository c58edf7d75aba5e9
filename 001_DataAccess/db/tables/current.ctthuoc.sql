CREATE TABLE IF NOT EXISTS current.ctthuoc ();
ALTER TABLE current.ctthuoc ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.ctthuoc ADD COLUMN IF NOT EXISTS soluong numeric;
ALTER TABLE current.ctthuoc ADD COLUMN IF NOT EXISTS chidinh varchar;
ALTER TABLE current.ctthuoc ADD COLUMN IF NOT EXISTS matoa varchar;
