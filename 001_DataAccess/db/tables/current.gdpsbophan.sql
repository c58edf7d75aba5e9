CREATE TABLE IF NOT EXISTS current.gdpsbophan ();
ALTER TABLE current.gdpsbophan ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.gdpsbophan ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.gdpsbophan ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.gdpsbophan ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gdpsbophan ADD COLUMN IF NOT EXISTS noidung varchar;
