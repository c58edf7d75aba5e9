CREATE TABLE IF NOT EXISTS current.gdxetnghiem ();
ALTER TABLE current.gdxetnghiem ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gdxetnghiem ADD COLUMN IF NOT EXISTS ten varchar;
ALTER TABLE current.gdxetnghiem ADD COLUMN IF NOT EXISTS stt integer;
