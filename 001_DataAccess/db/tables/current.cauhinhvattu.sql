CREATE TABLE IF NOT EXISTS current.cauhinhvattu ();
ALTER TABLE current.cauhinhvattu ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.cauhinhvattu ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.cauhinhvattu ADD COLUMN IF NOT EXISTS soluong numeric;
