CREATE TABLE IF NOT EXISTS current.dmsinhthiet ();
ALTER TABLE current.dmsinhthiet ADD COLUMN IF NOT EXISTS mast varchar;
ALTER TABLE current.dmsinhthiet ADD COLUMN IF NOT EXISTS diengiai varchar;
