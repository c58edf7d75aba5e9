CREATE TABLE IF NOT EXISTS current.cauhinhxn ();
ALTER TABLE current.cauhinhxn ADD COLUMN IF NOT EXISTS maloai varchar;
ALTER TABLE current.cauhinhxn ADD COLUMN IF NOT EXISTS thutu numeric;
ALTER TABLE current.cauhinhxn ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.cauhinhxn ADD COLUMN IF NOT EXISTS macls37 varchar;
