CREATE TABLE IF NOT EXISTS current.dmdonvi ();
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS madv varchar;
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS tendv varchar;
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS loaidv numeric;
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS dieutri varchar;
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS xoa numeric;
