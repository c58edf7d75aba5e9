CREATE TABLE IF NOT EXISTS current.cauhinhmay ();
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS tenmay varchar;
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS tenmayw varchar;
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS tenphong varchar;
