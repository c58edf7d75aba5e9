CREATE TABLE IF NOT EXISTS current.dmphong_cls ();
ALTER TABLE current.dmphong_cls ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.dmphong_cls ADD COLUMN IF NOT EXISTS sophong varchar;
ALTER TABLE current.dmphong_cls ADD COLUMN IF NOT EXISTS stt integer;
ALTER TABLE current.dmphong_cls ADD COLUMN IF NOT EXISTS ngay timestamp;
ALTER TABLE current.dmphong_cls ADD COLUMN IF NOT EXISTS sophut_tong integer;
