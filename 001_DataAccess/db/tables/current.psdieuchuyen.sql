CREATE TABLE IF NOT EXISTS current.psdieuchuyen ();
ALTER TABLE current.psdieuchuyen ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.psdieuchuyen ADD COLUMN IF NOT EXISTS maphongdc varchar;
