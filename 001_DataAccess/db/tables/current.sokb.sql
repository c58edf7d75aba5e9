CREATE TABLE IF NOT EXISTS current.sokb ();
ALTER TABLE current.sokb ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.sokb ADD COLUMN IF NOT EXISTS tam boolean;
ALTER TABLE current.sokb ADD COLUMN IF NOT EXISTS dacap boolean;
