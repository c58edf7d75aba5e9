CREATE TABLE IF NOT EXISTS current.dmdoituongkhocp ();
ALTER TABLE current.dmdoituongkhocp ADD COLUMN IF NOT EXISTS madt varchar;
ALTER TABLE current.dmdoituongkhocp ADD COLUMN IF NOT EXISTS khocp varchar;
ALTER TABLE current.dmdoituongkhocp ADD COLUMN IF NOT EXISTS noitru numeric;
