CREATE TABLE IF NOT EXISTS current.psspkemtheo ();
ALTER TABLE current.psspkemtheo ADD COLUMN IF NOT EXISTS mahh varchar;
ALTER TABLE current.psspkemtheo ADD COLUMN IF NOT EXISTS mahhkem varchar;
ALTER TABLE current.psspkemtheo ADD COLUMN IF NOT EXISTS tangtheo numeric;
ALTER TABLE current.psspkemtheo ADD COLUMN IF NOT EXISTS keotheo numeric;
