CREATE TABLE IF NOT EXISTS current.dmthuoc ();
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS tenhh varchar;
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS dvt varchar;
