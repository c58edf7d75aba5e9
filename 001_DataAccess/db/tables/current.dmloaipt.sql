CREATE TABLE IF NOT EXISTS current.dmloaipt ();
ALTER TABLE current.dmloaipt ADD COLUMN IF NOT EXISTS maloai varchar;
ALTER TABLE current.dmloaipt ADD COLUMN IF NOT EXISTS tenloai varchar;
