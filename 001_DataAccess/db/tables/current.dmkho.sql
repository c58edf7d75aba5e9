CREATE TABLE IF NOT EXISTS current.dmkho ();
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS makho varchar;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS luuhanh numeric;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS bhyt numeric;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS ngayhh date;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS giabhyt numeric;
