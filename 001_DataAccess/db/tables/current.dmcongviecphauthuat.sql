CREATE TABLE IF NOT EXISTS current.dmcongviecphauthuat ();
ALTER TABLE current.dmcongviecphauthuat ADD COLUMN IF NOT EXISTS macongviec varchar;
ALTER TABLE current.dmcongviecphauthuat ADD COLUMN IF NOT EXISTS diengiai varchar;
