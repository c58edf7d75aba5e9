CREATE TABLE IF NOT EXISTS current.dmicd ();
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS maicd varchar;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS tenviet varchar;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS tenanh varchar;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS manhom varchar;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS mapl varchar;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS tenrieng varchar;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS giatri1nam numeric;
