CREATE TABLE IF NOT EXISTS current.dmchedoan ();
ALTER TABLE current.dmchedoan ADD COLUMN IF NOT EXISTS id integer;
ALTER TABLE current.dmchedoan ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dmchedoan ADD COLUMN IF NOT EXISTS chedoan varchar;
ALTER TABLE current.dmchedoan ADD COLUMN IF NOT EXISTS stt integer;
