CREATE TABLE IF NOT EXISTS current.sobn ();
ALTER TABLE current.sobn ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.sobn ADD COLUMN IF NOT EXISTS tam boolean;
ALTER TABLE current.sobn ADD COLUMN IF NOT EXISTS dacap boolean;
