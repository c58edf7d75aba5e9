CREATE TABLE IF NOT EXISTS current.ctthuocbs ();
ALTER TABLE current.ctthuocbs ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.ctthuocbs ADD COLUMN IF NOT EXISTS soluong numeric;
ALTER TABLE current.ctthuocbs ADD COLUMN IF NOT EXISTS chidinh varchar;
ALTER TABLE current.ctthuocbs ADD COLUMN IF NOT EXISTS idtoabs numeric;
ALTER TABLE current.ctthuocbs ADD COLUMN IF NOT EXISTS lieu_dung varchar;
