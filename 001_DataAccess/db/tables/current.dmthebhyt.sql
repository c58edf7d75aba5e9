CREATE TABLE IF NOT EXISTS current.dmthebhyt ();
ALTER TABLE current.dmthebhyt ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.dmthebhyt ADD COLUMN IF NOT EXISTS ngaycuoi date;
ALTER TABLE current.dmthebhyt ADD COLUMN IF NOT EXISTS songay numeric;
