CREATE TABLE IF NOT EXISTS current.gdpsnguoithan ();
ALTER TABLE current.gdpsnguoithan ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.gdpsnguoithan ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.gdpsnguoithan ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.gdpsnguoithan ADD COLUMN IF NOT EXISTS stt integer;
ALTER TABLE current.gdpsnguoithan ADD COLUMN IF NOT EXISTS quanhe varchar;
ALTER TABLE current.gdpsnguoithan ADD COLUMN IF NOT EXISTS noidung varchar;
