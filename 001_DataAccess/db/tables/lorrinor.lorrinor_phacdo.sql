CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_phacdo ();
ALTER TABLE lorrinor.lorrinor_phacdo ADD COLUMN IF NOT EXISTS maphacdo varchar;
ALTER TABLE lorrinor.lorrinor_phacdo ADD COLUMN IF NOT EXISTS tenphacdo varchar;
ALTER TABLE lorrinor.lorrinor_phacdo ADD COLUMN IF NOT EXISTS sudung integer;
