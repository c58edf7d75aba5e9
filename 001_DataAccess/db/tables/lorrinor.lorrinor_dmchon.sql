CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_dmchon ();
ALTER TABLE lorrinor.lorrinor_dmchon ADD COLUMN IF NOT EXISTS id varchar;
ALTER TABLE lorrinor.lorrinor_dmchon ADD COLUMN IF NOT EXISTS ten varchar;
ALTER TABLE lorrinor.lorrinor_dmchon ADD COLUMN IF NOT EXISTS loai integer;
ALTER TABLE lorrinor.lorrinor_dmchon ADD COLUMN IF NOT EXISTS sudung integer;
