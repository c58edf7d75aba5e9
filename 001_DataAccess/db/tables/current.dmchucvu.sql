CREATE TABLE IF NOT EXISTS current.dmchucvu ();
ALTER TABLE current.dmchucvu ADD COLUMN IF NOT EXISTS macv varchar;
ALTER TABLE current.dmchucvu ADD COLUMN IF NOT EXISTS tencv varchar;
