CREATE TABLE IF NOT EXISTS public.regimen ();
ALTER TABLE public.regimen ADD COLUMN IF NOT EXISTS regimenid varchar;
ALTER TABLE public.regimen ADD COLUMN IF NOT EXISTS regimencode varchar;
ALTER TABLE public.regimen ADD COLUMN IF NOT EXISTS regimenname varchar;
