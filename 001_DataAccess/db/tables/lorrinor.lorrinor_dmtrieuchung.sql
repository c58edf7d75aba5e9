CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_dmtrieuchung ();
ALTER TABLE lorrinor.lorrinor_dmtrieuchung ADD COLUMN IF NOT EXISTS matc varchar;
ALTER TABLE lorrinor.lorrinor_dmtrieuchung ADD COLUMN IF NOT EXISTS tentc varchar;
ALTER TABLE lorrinor.lorrinor_dmtrieuchung ADD COLUMN IF NOT EXISTS manhom varchar;
