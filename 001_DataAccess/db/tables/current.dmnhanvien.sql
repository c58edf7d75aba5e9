CREATE TABLE IF NOT EXISTS current.dmnhanvien ();
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS holot varchar;
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS ten varchar;
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS taikhoan varchar;
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS macv varchar;
