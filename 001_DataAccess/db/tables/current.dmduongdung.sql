CREATE TABLE IF NOT EXISTS current.dmduongdung ();
ALTER TABLE current.dmduongdung ADD COLUMN IF NOT EXISTS madd varchar;
