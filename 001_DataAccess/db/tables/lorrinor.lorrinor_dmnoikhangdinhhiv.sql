CREATE TABLE IF NOT EXISTS lorrinor.lorrinor_dmnoikhangdinhhiv ();
ALTER TABLE lorrinor.lorrinor_dmnoikhangdinhhiv ADD COLUMN IF NOT EXISTS manoikhangdinhhiv varchar;
ALTER TABLE lorrinor.lorrinor_dmnoikhangdinhhiv ADD COLUMN IF NOT EXISTS tennoikhangdinhhiv varchar;
