CREATE TABLE IF NOT EXISTS current.qtdieutri ();
ALTER TABLE current.qtdieutri ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.qtdieutri ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.qtdieutri ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.qtdieutri ADD COLUMN IF NOT EXISTS ngaygio timestamp;
