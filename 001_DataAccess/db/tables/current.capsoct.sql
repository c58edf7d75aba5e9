CREATE TABLE IF NOT EXISTS current.capsoct ();
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS thangkt varchar;
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS namkt varchar;
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS loaixn varchar;
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS tenmay varchar;
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS maloai varchar;
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS stt numeric;
