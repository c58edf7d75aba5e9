CREATE TABLE IF NOT EXISTS public.patientappointment ();
ALTER TABLE public.patientappointment ADD COLUMN IF NOT EXISTS encounterid varchar;
ALTER TABLE public.patientappointment ADD COLUMN IF NOT EXISTS appointmentdate date;
