CREATE TABLE IF NOT EXISTS current.dmxa ();
ALTER TABLE current.dmxa ADD COLUMN IF NOT EXISTS maxa varchar;
ALTER TABLE current.dmxa ADD COLUMN IF NOT EXISTS tenxa varchar;
ALTER TABLE current.dmxa ADD COLUMN IF NOT EXISTS viettat varchar;
ALTER TABLE current.dmxa ADD COLUMN IF NOT EXISTS mahuyen varchar;
