CREATE TABLE IF NOT EXISTS current.dmmamay ();
ALTER TABLE current.dmmamay ADD COLUMN IF NOT EXISTS mamay varchar;
ALTER TABLE current.dmmamay ADD COLUMN IF NOT EXISTS tenmay varchar;
