CREATE TABLE IF NOT EXISTS current.dmquocgia ();
ALTER TABLE current.dmquocgia ADD COLUMN IF NOT EXISTS maqg varchar;
ALTER TABLE current.dmquocgia ADD COLUMN IF NOT EXISTS tenqg varchar;
