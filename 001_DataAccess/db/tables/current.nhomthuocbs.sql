CREATE TABLE IF NOT EXISTS current.nhomthuocbs ();
ALTER TABLE current.nhomthuocbs ADD COLUMN IF NOT EXISTS manhom varchar;
ALTER TABLE current.nhomthuocbs ADD COLUMN IF NOT EXISTS tennhom varchar;
ALTER TABLE current.nhomthuocbs ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.nhomthuocbs ADD COLUMN IF NOT EXISTS stt numeric;
