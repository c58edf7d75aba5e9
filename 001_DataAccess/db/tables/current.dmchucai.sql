CREATE TABLE IF NOT EXISTS current.dmchucai ();
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS macc varchar;
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS madt varchar;
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS ptthu numeric;
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS pthotro numeric;
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS vanchuyen numeric;
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS ngaygiahan date;
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS moi numeric;
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS maql varchar;
