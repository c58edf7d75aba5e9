CREATE TABLE IF NOT EXISTS current.dmthebhyt ();
ALTER TABLE current.dmthebhyt ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.dmthebhyt ADD COLUMN IF NOT EXISTS mathe varchar;
ALTER TABLE current.dmthebhyt ADD COLUMN IF NOT EXISTS manoicap varchar;
