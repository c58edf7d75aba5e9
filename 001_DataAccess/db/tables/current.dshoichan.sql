CREATE TABLE IF NOT EXISTS current.dshoichan ();
ALTER TABLE current.dshoichan ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.dshoichan ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.dshoichan ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.dshoichan ADD COLUMN IF NOT EXISTS id varchar;
ALTER TABLE current.dshoichan ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dshoichan ADD COLUMN IF NOT EXISTS ghichu varchar;
