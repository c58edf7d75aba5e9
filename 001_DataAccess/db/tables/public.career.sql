CREATE TABLE IF NOT EXISTS public.career ();
ALTER TABLE public.career ADD COLUMN IF NOT EXISTS careerid varchar;
ALTER TABLE public.career ADD COLUMN IF NOT EXISTS careercode varchar;
