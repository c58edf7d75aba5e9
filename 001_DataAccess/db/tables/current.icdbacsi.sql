CREATE TABLE IF NOT EXISTS current.icdbacsi ();
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS maicd varchar;
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS tenviet varchar;
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS tenanh varchar;
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS tenrieng varchar;
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS mapl varchar;
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS stt numeric;
