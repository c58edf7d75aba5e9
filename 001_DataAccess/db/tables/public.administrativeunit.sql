CREATE TABLE IF NOT EXISTS public.administrativeunit ();
ALTER TABLE public.administrativeunit ADD COLUMN IF NOT EXISTS administrativeunitid varchar;
ALTER TABLE public.administrativeunit ADD COLUMN IF NOT EXISTS administrativeunitcode varchar;
ALTER TABLE public.administrativeunit ADD COLUMN IF NOT EXISTS administrativeunitname varchar;
