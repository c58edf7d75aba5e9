CREATE TABLE IF NOT EXISTS current.dmloaicls ();
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS maloai varchar;
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS tenloai varchar;
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS phieuyc numeric;
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS sophutthuchienylenh numeric;
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS sophuttraketqua numeric;
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS kho varchar;
