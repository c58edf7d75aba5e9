CREATE TABLE IF NOT EXISTS current.dmppdt ();
ALTER TABLE current.dmppdt ADD COLUMN IF NOT EXISTS mappdt varchar;
ALTER TABLE current.dmppdt ADD COLUMN IF NOT EXISTS diengiai varchar;
