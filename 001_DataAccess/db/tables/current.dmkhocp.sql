CREATE TABLE IF NOT EXISTS current.dmkhocp ();
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khocp varchar;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khocpc varchar;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS diengiai varchar;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khoaduoc numeric;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khoa numeric;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS loai numeric;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS noitru numeric;
