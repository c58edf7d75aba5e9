CREATE TABLE IF NOT EXISTS current.cauhinh_phong_cls ();
ALTER TABLE current.cauhinh_phong_cls ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.cauhinh_phong_cls ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.cauhinh_phong_cls ADD COLUMN IF NOT EXISTS sophut integer;
