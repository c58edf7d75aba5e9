CREATE TABLE IF NOT EXISTS public.encounterregimenhistory ();
ALTER TABLE public.encounterregimenhistory ADD COLUMN IF NOT EXISTS patientid varchar;
ALTER TABLE public.encounterregimenhistory ADD COLUMN IF NOT EXISTS startdate date;
ALTER TABLE public.encounterregimenhistory ADD COLUMN IF NOT EXISTS regimenname varchar;
