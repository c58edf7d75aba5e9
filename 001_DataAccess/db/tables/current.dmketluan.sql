CREATE TABLE IF NOT EXISTS current.dmketluan ();
ALTER TABLE current.dmketluan ADD COLUMN IF NOT EXISTS id integer;
ALTER TABLE current.dmketluan ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dmketluan ADD COLUMN IF NOT EXISTS ketluan varchar;
ALTER TABLE current.dmketluan ADD COLUMN IF NOT EXISTS stt integer;
