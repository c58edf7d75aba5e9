CREATE TABLE IF NOT EXISTS current.socv ();
ALTER TABLE current.socv ADD COLUMN IF NOT EXISTS socv varchar;
ALTER TABLE current.socv ADD COLUMN IF NOT EXISTS tam boolean;
ALTER TABLE current.socv ADD COLUMN IF NOT EXISTS dacap boolean;
