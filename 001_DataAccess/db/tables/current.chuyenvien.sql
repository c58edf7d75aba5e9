CREATE TABLE IF NOT EXISTS current.chuyenvien ();
ALTER TABLE current.chuyenvien ADD COLUMN IF NOT EXISTS maicd varchar;
