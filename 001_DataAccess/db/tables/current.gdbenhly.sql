CREATE TABLE IF NOT EXISTS current.gdbenhly ();
ALTER TABLE current.gdbenhly ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gdbenhly ADD COLUMN IF NOT EXISTS ten varchar;
ALTER TABLE current.gdbenhly ADD COLUMN IF NOT EXISTS stt integer;
