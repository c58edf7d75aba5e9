CREATE TABLE IF NOT EXISTS current.dmghichu ();
ALTER TABLE current.dmghichu ADD COLUMN IF NOT EXISTS id integer;
ALTER TABLE current.dmghichu ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dmghichu ADD COLUMN IF NOT EXISTS ghichu varchar;
ALTER TABLE current.dmghichu ADD COLUMN IF NOT EXISTS stt integer;
