CREATE TABLE IF NOT EXISTS current.gdpsthoiquen ();
ALTER TABLE current.gdpsthoiquen ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.gdpsthoiquen ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.gdpsthoiquen ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.gdpsthoiquen ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gdpsthoiquen ADD COLUMN IF NOT EXISTS noidung varchar;
