CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_qtdieutri ();
ALTER TABLE lorrinor.lorrinor_qtdieutri ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE lorrinor.lorrinor_qtdieutri ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE lorrinor.lorrinor_qtdieutri ADD COLUMN IF NOT EXISTS dakham numeric;
