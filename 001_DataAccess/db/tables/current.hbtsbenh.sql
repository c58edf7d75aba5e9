CREATE TABLE IF NOT EXISTS current.hbtsbenh ();
ALTER TABLE current.hbtsbenh ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.hbtsbenh ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.hbtsbenh ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.hbtsbenh ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.hbtsbenh ADD COLUMN IF NOT EXISTS mahsba varchar;
ALTER TABLE current.hbtsbenh ADD COLUMN IF NOT EXISTS qtbenhly varchar;
ALTER TABLE current.hbtsbenh ADD COLUMN IF NOT EXISTS tsbanthan varchar;
ALTER TABLE current.hbtsbenh ADD COLUMN IF NOT EXISTS tsgiadinh varchar;
