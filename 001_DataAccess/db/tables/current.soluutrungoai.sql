CREATE TABLE IF NOT EXISTS current.soluutrungoai ();
ALTER TABLE current.soluutrungoai ADD COLUMN IF NOT EXISTS soluutru varchar;
ALTER TABLE current.soluutrungoai ADD COLUMN IF NOT EXISTS tam boolean;
ALTER TABLE current.soluutrungoai ADD COLUMN IF NOT EXISTS dacap boolean;
