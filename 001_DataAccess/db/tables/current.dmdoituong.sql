CREATE TABLE IF NOT EXISTS current.dmdoituong ();
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS madt varchar;
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS bhyt numeric;
