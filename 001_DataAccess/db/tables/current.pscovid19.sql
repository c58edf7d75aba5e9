CREATE TABLE IF NOT EXISTS current.pscovid19 ();
ALTER TABLE current.pscovid19 ADD COLUMN IF NOT EXISTS mabn varchar;
ALTER TABLE current.pscovid19 ADD COLUMN IF NOT EXISTS makb varchar;
ALTER TABLE current.pscovid19 ADD COLUMN IF NOT EXISTS macls varchar;
ALTER TABLE current.pscovid19 ADD COLUMN IF NOT EXISTS ngaykcb timestamp;
