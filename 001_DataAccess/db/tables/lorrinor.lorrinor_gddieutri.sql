CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_gddieutri ();
ALTER TABLE lorrinor.lorrinor_gddieutri ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE lorrinor.lorrinor_gddieutri ADD COLUMN IF NOT EXISTS mabenhan varchar;
ALTER TABLE lorrinor.lorrinor_gddieutri ADD COLUMN IF NOT EXISTS magd varchar;
ALTER TABLE lorrinor.lorrinor_gddieutri ADD COLUMN IF NOT EXISTS malydovao varchar;
ALTER TABLE lorrinor.lorrinor_gddieutri ADD COLUMN IF NOT EXISTS tenlydovao varchar;
ALTER TABLE lorrinor.lorrinor_gddieutri ADD COLUMN IF NOT EXISTS ngaybd timestamp;
