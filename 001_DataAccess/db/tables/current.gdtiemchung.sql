CREATE TABLE IF NOT EXISTS current.gdtiemchung ();
ALTER TABLE current.gdtiemchung ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gdtiemchung ADD COLUMN IF NOT EXISTS ten varchar;
ALTER TABLE current.gdtiemchung ADD COLUMN IF NOT EXISTS stt integer;
