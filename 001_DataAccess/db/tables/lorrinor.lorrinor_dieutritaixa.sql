CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_dieutritaixa ();
ALTER TABLE lorrinor.lorrinor_dieutritaixa ADD COLUMN IF NOT EXISTS id serial;
ALTER TABLE lorrinor.lorrinor_dieutritaixa ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE lorrinor.lorrinor_dieutritaixa ADD COLUMN IF NOT EXISTS mabenhan varchar;
ALTER TABLE lorrinor.lorrinor_dieutritaixa ADD COLUMN IF NOT EXISTS matram varchar;
ALTER TABLE lorrinor.lorrinor_dieutritaixa ADD COLUMN IF NOT EXISTS tentram varchar;
ALTER TABLE lorrinor.lorrinor_dieutritaixa ADD COLUMN IF NOT EXISTS ngaybd date;
ALTER TABLE lorrinor.lorrinor_dieutritaixa ADD COLUMN IF NOT EXISTS ngaykt date;
ALTER TABLE lorrinor.lorrinor_dieutritaixa ADD COLUMN IF NOT EXISTS lydokt varchar;
