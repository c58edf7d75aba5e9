CREATE TABLE IF NOT EXISTS current.dmphong ();
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS tenphong varchar;
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS madv varchar;
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS succhua numeric;
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS noingoai numeric;
