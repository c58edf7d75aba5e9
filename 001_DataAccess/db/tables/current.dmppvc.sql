CREATE TABLE IF NOT EXISTS current.dmppvc ();
ALTER TABLE current.dmppvc ADD COLUMN IF NOT EXISTS mappvc varchar;
ALTER TABLE current.dmppvc ADD COLUMN IF NOT EXISTS diengiai varchar;
