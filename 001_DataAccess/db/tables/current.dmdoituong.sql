CREATE TABLE IF NOT EXISTS current.dmdoituong ();
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS madt varchar;
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS tendt varchar;
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS bhyt numeric;
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS kttck numeric;
