CREATE TABLE IF NOT EXISTS current.dmbenhvien ();
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS mabv varchar;
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS tenbv varchar;
