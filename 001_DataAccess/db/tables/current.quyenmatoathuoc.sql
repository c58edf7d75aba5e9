CREATE TABLE IF NOT EXISTS current.quyenmatoathuoc ();
ALTER TABLE current.quyenmatoathuoc ADD COLUMN IF NOT EXISTS quyen varchar;
ALTER TABLE current.quyenmatoathuoc ADD COLUMN IF NOT EXISTS kyhieu varchar;
ALTER TABLE current.quyenmatoathuoc ADD COLUMN IF NOT EXISTS tuso varchar;
ALTER TABLE current.quyenmatoathuoc ADD COLUMN IF NOT EXISTS denso varchar;
ALTER TABLE current.quyenmatoathuoc ADD COLUMN IF NOT EXISTS sohientai varchar;
ALTER TABLE current.quyenmatoathuoc ADD COLUMN IF NOT EXISTS sudung numeric;
ALTER TABLE current.quyenmatoathuoc ADD COLUMN IF NOT EXISTS ngungsd numeric;
