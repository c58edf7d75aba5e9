CREATE TABLE IF NOT EXISTS current.psmotaxn ();
ALTER TABLE current.psmotaxn ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.psmotaxn ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.psmotaxn ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.psmotaxn ADD COLUMN IF NOT EXISTS ketqua varchar;
ALTER TABLE current.psmotaxn ADD COLUMN IF NOT EXISTS batthuong numeric;
ALTER TABLE current.psmotaxn ADD COLUMN IF NOT EXISTS maba varchar;
