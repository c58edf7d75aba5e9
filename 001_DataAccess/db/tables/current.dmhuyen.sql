CREATE TABLE IF NOT EXISTS current.dmhuyen ();
ALTER TABLE current.dmhuyen ADD COLUMN IF NOT EXISTS mahuyen varchar;
ALTER TABLE current.dmhuyen ADD COLUMN IF NOT EXISTS tenhuyen varchar;
ALTER TABLE current.dmhuyen ADD COLUMN IF NOT EXISTS matinh varchar;
