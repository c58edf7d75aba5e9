CREATE TABLE IF NOT EXISTS store.ngaylv ();
ALTER TABLE store.ngaylv ADD COLUMN IF NOT EXISTS ngay date;
ALTER TABLE store.ngaylv ADD COLUMN IF NOT EXISTS thang varchar;
ALTER TABLE store.ngaylv ADD COLUMN IF NOT EXISTS dakhoa boolean;
