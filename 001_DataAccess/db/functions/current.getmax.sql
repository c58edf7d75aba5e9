-- current.getmax(column, table, prefix, length): the next number for codes of table.column made
-- of the prefix followed by a number of the given length (1 when there is none yet).
CREATE FUNCTION current.getmax(text, text, varchar, numeric) RETURNS numeric
    LANGUAGE plpgsql AS $$
DECLARE r numeric;
BEGIN
    EXECUTE format('SELECT COALESCE(MAX(substr(%I, length($1) + 1)::numeric), 0) + 1 FROM %s'
                   || ' WHERE %I LIKE $1 || ''%%'' AND substr(%I, length($1) + 1) ~ ''^[0-9]+$'''
                   || ' AND length(%I) = length($1) + $2', $1, $2, $1, $1, $1)
        INTO r USING $3, $4;
    RETURN r;
END $$;
