CREATE TABLE IF NOT EXISTS current.dmbyt_benhyhct ();
ALTER TABLE current.dmbyt_benhyhct ADD COLUMN IF NOT EXISTS ma_yhct varchar;
ALTER TABLE current.dmbyt_benhyhct ADD COLUMN IF NOT EXISTS ten_benh_yhct varchar;
