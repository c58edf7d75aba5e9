CREATE TABLE IF NOT EXISTS current.dmlydocv ();
ALTER TABLE current.dmlydocv ADD COLUMN IF NOT EXISTS malydocv varchar;
ALTER TABLE current.dmlydocv ADD COLUMN IF NOT EXISTS diengiai varchar;
