CREATE TABLE IF NOT EXISTS current.pskhamxn ();
ALTER TABLE current.pskhamxn ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.pskhamxn ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.pskhamxn ADD COLUMN IF NOT EXISTS ngaykcb timestamp;
ALTER TABLE current.pskhamxn ADD COLUMN IF NOT EXISTS ngayxn timestamp;
