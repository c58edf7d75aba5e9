CREATE TABLE IF NOT EXISTS current.dmcls ();
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS tencls varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS kho varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS maloai varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS laybo numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS macha varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS dvt varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS dinhsuat numeric;
