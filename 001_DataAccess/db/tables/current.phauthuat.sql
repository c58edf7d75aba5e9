CREATE TABLE IF NOT EXISTS current.phauthuat ();
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS maba varchar;
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS madv varchar;
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS id varchar;
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS thangkt varchar;
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS namkt varchar;
