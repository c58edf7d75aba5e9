CREATE TABLE IF NOT EXISTS current.ngaylv ();
ALTER TABLE current.ngaylv ADD COLUMN IF NOT EXISTS ngay date;
ALTER TABLE current.ngaylv ADD COLUMN IF NOT EXISTS thang varchar;
ALTER TABLE current.ngaylv ADD COLUMN IF NOT EXISTS dakhoa boolean;
