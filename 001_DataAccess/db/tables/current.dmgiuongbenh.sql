CREATE TABLE IF NOT EXISTS current.dmgiuongbenh ();
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS ma_giuong varchar;
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS diengiai varchar;
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS loai varchar;
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS madv varchar;
