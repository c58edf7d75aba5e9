CREATE TABLE IF NOT EXISTS current.dmphonghd ();
ALTER TABLE current.dmphonghd ADD COLUMN IF NOT EXISTS maphonghd varchar;
ALTER TABLE current.dmphonghd ADD COLUMN IF NOT EXISTS tenphonghd varchar;
ALTER TABLE current.dmphonghd ADD COLUMN IF NOT EXISTS madvhd varchar;
