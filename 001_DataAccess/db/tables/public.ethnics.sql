CREATE TABLE IF NOT EXISTS public.ethnics ();
ALTER TABLE public.ethnics ADD COLUMN IF NOT EXISTS ethnicsid varchar;
ALTER TABLE public.ethnics ADD COLUMN IF NOT EXISTS ethnicscode varchar;
