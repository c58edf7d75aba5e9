CREATE TABLE IF NOT EXISTS current.pshdxn ();
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS sohd varchar;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS makh varchar;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS soctvp varchar;
