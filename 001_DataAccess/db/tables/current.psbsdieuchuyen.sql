CREATE TABLE IF NOT EXISTS current.psbsdieuchuyen ();
ALTER TABLE current.psbsdieuchuyen ADD COLUMN IF NOT EXISTS maphong varchar;
ALTER TABLE current.psbsdieuchuyen ADD COLUMN IF NOT EXISTS manv varchar;
