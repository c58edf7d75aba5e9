CREATE TABLE IF NOT EXISTS public.encounter ();
ALTER TABLE public.encounter ADD COLUMN IF NOT EXISTS encounterid varchar;
ALTER TABLE public.encounter ADD COLUMN IF NOT EXISTS patientid varchar;
ALTER TABLE public.encounter ADD COLUMN IF NOT EXISTS visitdate timestamp;
