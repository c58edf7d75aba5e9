CREATE TABLE IF NOT EXISTS current.thangkt ();
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS thang varchar;
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS thangkt varchar;
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS namkt varchar;
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS ngaybd date;
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS ngaykt date;
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS dakhoa boolean;
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS ketchuyen boolean;
