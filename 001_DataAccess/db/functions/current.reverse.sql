-- current.reverse(text): the characters of the text in reverse order.
CREATE FUNCTION current.reverse(text) RETURNS text
    LANGUAGE sql IMMUTABLE AS 'SELECT reverse($1)';
