CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_quanhe ();
ALTER TABLE lorrinor.lorrinor_quanhe ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE lorrinor.lorrinor_quanhe ADD COLUMN IF NOT EXISTS mabenhan varchar;
ALTER TABLE lorrinor.lorrinor_quanhe ADD COLUMN IF NOT EXISTS id_quanhe varchar;
ALTER TABLE lorrinor.lorrinor_quanhe ADD COLUMN IF NOT EXISTS hotenqh varchar;
ALTER TABLE lorrinor.lorrinor_quanhe ADD COLUMN IF NOT EXISTS diachiqh varchar;
