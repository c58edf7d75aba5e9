CREATE TABLE IF NOT EXISTS current.dmdonvihd ();
ALTER TABLE current.dmdonvihd ADD COLUMN IF NOT EXISTS madvhd varchar;
ALTER TABLE current.dmdonvihd ADD COLUMN IF NOT EXISTS tendvhd varchar;
ALTER TABLE current.dmdonvihd ADD COLUMN IF NOT EXISTS diachi varchar;
ALTER TABLE current.dmdonvihd ADD COLUMN IF NOT EXISTS tile numeric;
ALTER TABLE current.dmdonvihd ADD COLUMN IF NOT EXISTS khoa boolean;
