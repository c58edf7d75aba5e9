CREATE TABLE IF NOT EXISTS current.dmnoicapthe ();
ALTER TABLE current.dmnoicapthe ADD COLUMN IF NOT EXISTS manoicap varchar;
ALTER TABLE current.dmnoicapthe ADD COLUMN IF NOT EXISTS tennoicap varchar;
