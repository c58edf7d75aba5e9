CREATE TABLE IF NOT EXISTS current.gdthoiquen ();
ALTER TABLE current.gdthoiquen ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gdthoiquen ADD COLUMN IF NOT EXISTS ten varchar;
ALTER TABLE current.gdthoiquen ADD COLUMN IF NOT EXISTS stt integer;
