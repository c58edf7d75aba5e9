CREATE TABLE IF NOT EXISTS public.observation ();
ALTER TABLE public.observation ADD COLUMN IF NOT EXISTS encounterid varchar;
ALTER TABLE public.observation ADD COLUMN IF NOT EXISTS conceptid varchar;
ALTER TABLE public.observation ADD COLUMN IF NOT EXISTS obj_numeric numeric;
ALTER TABLE public.observation ADD COLUMN IF NOT EXISTS obj_int integer;
