CREATE TABLE IF NOT EXISTS current.dmxa4750 ();
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS id varchar;
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS maxa varchar;
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS tenxa varchar;
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS mahuyen varchar;
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS tenhuyen varchar;
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS matinh varchar;
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS tentinh varchar;
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS viettat varchar;
