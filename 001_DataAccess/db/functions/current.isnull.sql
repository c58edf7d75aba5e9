-- current.isnull(value, default): the value, or the default when it is NULL.
CREATE FUNCTION current.isnull(anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';
