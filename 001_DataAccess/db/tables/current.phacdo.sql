CREATE TABLE IF NOT EXISTS current.phacdo ();
ALTER TABLE current.phacdo ADD COLUMN IF NOT EXISTS maicd varchar;
ALTER TABLE current.phacdo ADD COLUMN IF NOT EXISTS trangthai numeric;
