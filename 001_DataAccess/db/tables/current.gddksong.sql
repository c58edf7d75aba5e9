CREATE TABLE IF NOT EXISTS current.gddksong ();
ALTER TABLE current.gddksong ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gddksong ADD COLUMN IF NOT EXISTS ten varchar;
ALTER TABLE current.gddksong ADD COLUMN IF NOT EXISTS stt integer;
