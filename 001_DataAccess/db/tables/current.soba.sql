CREATE TABLE IF NOT EXISTS current.soba ();
ALTER TABLE current.soba ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.soba ADD COLUMN IF NOT EXISTS mabanoibo varchar;
ALTER TABLE current.soba ADD COLUMN IF NOT EXISTS tam boolean;
ALTER TABLE current.soba ADD COLUMN IF NOT EXISTS dacap boolean;
ALTER TABLE current.soba ADD COLUMN IF NOT EXISTS ngaycapso date;
