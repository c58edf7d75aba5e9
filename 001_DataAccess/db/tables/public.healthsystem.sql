CREATE TABLE IF NOT EXISTS public.healthsystem ();
ALTER TABLE public.healthsystem ADD COLUMN IF NOT EXISTS healthsystemid varchar;
ALTER TABLE public.healthsystem ADD COLUMN IF NOT EXISTS healthsystemcode varchar;
ALTER TABLE public.healthsystem ADD COLUMN IF NOT EXISTS healthsystemname varchar;
