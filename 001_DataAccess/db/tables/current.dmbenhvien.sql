CREATE TABLE IF NOT EXISTS current.dmbenhvien ();
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS mabv varchar;
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS tenbv varchar;
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS tuyencmkt numeric;
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS cskcb numeric;
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS cungtuyen numeric;
