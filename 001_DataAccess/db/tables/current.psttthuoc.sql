CREATE TABLE IF NOT EXISTS current.psttthuoc ();
ALTER TABLE current.psttthuoc ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.psttthuoc ADD COLUMN IF NOT EXISTS mahhtt varchar;
ALTER TABLE current.psttthuoc ADD COLUMN IF NOT EXISTS capdo varchar;
