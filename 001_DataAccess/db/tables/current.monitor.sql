CREATE TABLE IF NOT EXISTS current.monitor ();
ALTER TABLE current.monitor ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.monitor ADD COLUMN IF NOT EXISTS sott integer;
