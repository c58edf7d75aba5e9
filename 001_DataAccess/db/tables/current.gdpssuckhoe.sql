CREATE TABLE IF NOT EXISTS current.gdpssuckhoe ();
ALTER TABLE current.gdpssuckhoe ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.gdpssuckhoe ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.gdpssuckhoe ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.gdpssuckhoe ADD COLUMN IF NOT EXISTS ngaylap timestamp;
ALTER TABLE current.gdpssuckhoe ADD COLUMN IF NOT EXISTS tiensu varchar;
ALTER TABLE current.gdpssuckhoe ADD COLUMN IF NOT EXISTS tiemchung varchar;
ALTER TABLE current.gdpssuckhoe ADD COLUMN IF NOT EXISTS khamthucthe varchar;
ALTER TABLE current.gdpssuckhoe ADD COLUMN IF NOT EXISTS ketluan varchar;
