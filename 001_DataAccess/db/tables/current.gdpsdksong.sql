CREATE TABLE IF NOT EXISTS current.gdpsdksong ();
ALTER TABLE current.gdpsdksong ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.gdpsdksong ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.gdpsdksong ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.gdpsdksong ADD COLUMN IF NOT EXISTS ma varchar;
ALTER TABLE current.gdpsdksong ADD COLUMN IF NOT EXISTS noidung varchar;
