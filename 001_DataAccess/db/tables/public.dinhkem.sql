CREATE TABLE IF NOT EXISTS public.dinhkem ();
ALTER TABLE public.dinhkem ADD COLUMN IF NOT EXISTS mabn varchar;
