CREATE TABLE IF NOT EXISTS current.pshdxn ();
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS makh varchar;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS madt varchar;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS giolap timestamp;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS bhyt numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS thangkt varchar;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS namkt varchar;
