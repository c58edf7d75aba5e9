CREATE TABLE IF NOT EXISTS current.dmnhomicd ();
ALTER TABLE current.dmnhomicd ADD COLUMN IF NOT EXISTS manhom varchar;
ALTER TABLE current.dmnhomicd ADD COLUMN IF NOT EXISTS tennhom varchar;
