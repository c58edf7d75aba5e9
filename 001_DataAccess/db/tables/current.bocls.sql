CREATE TABLE IF NOT EXISTS current.bocls ();
ALTER TABLE current.bocls ADD COLUMN IF NOT EXISTS mabo varchar;
ALTER TABLE current.bocls ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.bocls ADD COLUMN IF NOT EXISTS soluong numeric;
ALTER TABLE current.bocls ADD COLUMN IF NOT EXISTS thutu numeric;
