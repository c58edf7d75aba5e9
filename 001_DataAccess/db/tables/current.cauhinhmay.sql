CREATE TABLE IF NOT EXISTS current.cauhinhmay ();
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS tenmay varchar;
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS msdvcp varchar;
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS dongycapcuu numeric;
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS khott varchar;
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS madv varchar;
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS bankham numeric;
