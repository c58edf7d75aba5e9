CREATE TABLE IF NOT EXISTS current.cauhinh_thuoc_icd ();
ALTER TABLE current.cauhinh_thuoc_icd ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.cauhinh_thuoc_icd ADD COLUMN IF NOT EXISTS maicd varchar;
