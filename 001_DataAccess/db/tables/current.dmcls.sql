CREATE TABLE IF NOT EXISTS current.dmcls ();
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS tencls varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS dvt varchar;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giadv numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giabh numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giadan numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS bhyt numeric;
