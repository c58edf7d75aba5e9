CREATE TABLE IF NOT EXISTS current.dmchidinh ();
ALTER TABLE current.dmchidinh ADD COLUMN IF NOT EXISTS id integer;
ALTER TABLE current.dmchidinh ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dmchidinh ADD COLUMN IF NOT EXISTS cachuong varchar;
ALTER TABLE current.dmchidinh ADD COLUMN IF NOT EXISTS stt integer;
