CREATE TABLE IF NOT EXISTS current.system ();
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS id integer;
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS tents varchar;
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS diengiai varchar;
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS giatri varchar;
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS anh bytea;
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS loai integer;
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS module integer;
