CREATE TABLE IF NOT EXISTS current.clsbacsi ();
ALTER TABLE current.clsbacsi ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.clsbacsi ADD COLUMN IF NOT EXISTS tencls varchar;
ALTER TABLE current.clsbacsi ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.clsbacsi ADD COLUMN IF NOT EXISTS stt numeric;
