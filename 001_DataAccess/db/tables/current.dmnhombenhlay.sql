CREATE TABLE IF NOT EXISTS current.dmnhombenhlay ();
ALTER TABLE current.dmnhombenhlay ADD COLUMN IF NOT EXISTS maicd varchar;
ALTER TABLE current.dmnhombenhlay ADD COLUMN IF NOT EXISTS mabl varchar;
