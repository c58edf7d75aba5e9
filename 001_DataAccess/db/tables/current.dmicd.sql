CREATE TABLE IF NOT EXISTS current.dmicd ();
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS maicd varchar;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS tenviet varchar;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS cdc_loaitru numeric;
