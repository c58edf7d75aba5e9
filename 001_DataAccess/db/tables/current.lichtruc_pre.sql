CREATE TABLE IF NOT EXISTS current.lichtruc_pre ();
ALTER TABLE current.lichtruc_pre ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.lichtruc_pre ADD COLUMN IF NOT EXISTS trangthai numeric;
ALTER TABLE current.lichtruc_pre ADD COLUMN IF NOT EXISTS module varchar;
