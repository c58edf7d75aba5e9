CREATE TABLE IF NOT EXISTS current.dmcls ();
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS kho varchar;
