CREATE TABLE IF NOT EXISTS current.toaphacdo ();
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS matoa varchar;
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS tentoa varchar;
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS diengiai varchar;
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS ngayuong integer;
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS chedoan varchar;
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS sinhhoat varchar;
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS ghichu varchar;
