CREATE TABLE IF NOT EXISTS public.organizationpatienthistory ();
ALTER TABLE public.organizationpatienthistory ADD COLUMN IF NOT EXISTS patientid varchar;
ALTER TABLE public.organizationpatienthistory ADD COLUMN IF NOT EXISTS acceptdate date;
ALTER TABLE public.organizationpatienthistory ADD COLUMN IF NOT EXISTS status integer;
