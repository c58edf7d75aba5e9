CREATE TABLE IF NOT EXISTS current.dmlieudung ();
ALTER TABLE current.dmlieudung ADD COLUMN IF NOT EXISTS id integer;
ALTER TABLE current.dmlieudung ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dmlieudung ADD COLUMN IF NOT EXISTS lieudung varchar;
ALTER TABLE current.dmlieudung ADD COLUMN IF NOT EXISTS stt integer;
