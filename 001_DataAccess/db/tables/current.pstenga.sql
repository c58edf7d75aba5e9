CREATE TABLE IF NOT EXISTS current.pstenga ();
ALTER TABLE current.pstenga ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.pstenga ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.pstenga ADD COLUMN IF NOT EXISTS loai numeric;
