CREATE TABLE IF NOT EXISTS current.dmhsba ();
ALTER TABLE current.dmhsba ADD COLUMN IF NOT EXISTS mahsba varchar;
ALTER TABLE current.dmhsba ADD COLUMN IF NOT EXISTS tenhsba varchar;
