CREATE TABLE IF NOT EXISTS current.dmnghe ();
ALTER TABLE current.dmnghe ADD COLUMN IF NOT EXISTS manghe varchar;
ALTER TABLE current.dmnghe ADD COLUMN IF NOT EXISTS tennghe varchar;
