CREATE TABLE IF NOT EXISTS current.dmphieuyc ();
ALTER TABLE current.dmphieuyc ADD COLUMN IF NOT EXISTS phieuyc numeric;
ALTER TABLE current.dmphieuyc ADD COLUMN IF NOT EXISTS tenphieu varchar;
