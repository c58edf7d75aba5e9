CREATE TABLE IF NOT EXISTS current.gdbophan ();
ALTER TABLE current.gdbophan ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gdbophan ADD COLUMN IF NOT EXISTS ten varchar;
ALTER TABLE current.gdbophan ADD COLUMN IF NOT EXISTS stt integer;
