CREATE TABLE IF NOT EXISTS current.bnnoitru ();
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS ravien numeric;
