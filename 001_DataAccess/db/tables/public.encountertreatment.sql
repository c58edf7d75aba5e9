CREATE TABLE IF NOT EXISTS public.encountertreatment ();
ALTER TABLE public.encountertreatment ADD COLUMN IF NOT EXISTS patientid varchar;
ALTER TABLE public.encountertreatment ADD COLUMN IF NOT EXISTS treatmenttype integer;
ALTER TABLE public.encountertreatment ADD COLUMN IF NOT EXISTS startdate date;
ALTER TABLE public.encountertreatment ADD COLUMN IF NOT EXISTS enddate date;
