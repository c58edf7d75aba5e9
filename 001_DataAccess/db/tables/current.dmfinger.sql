CREATE TABLE IF NOT EXISTS current.dmfinger ();
ALTER TABLE current.dmfinger ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.dmfinger ADD COLUMN IF NOT EXISTS fingerindex numeric;
ALTER TABLE current.dmfinger ADD COLUMN IF NOT EXISTS xml text;
