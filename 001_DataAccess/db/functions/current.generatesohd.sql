-- current.generatesohd(thangkt, namkt, tenmay, loaixn, maloai): the next voucher number of a
-- counter row of current.capsoct (its stt + 1), or 1 when the counter row does not exist yet.
CREATE FUNCTION current.generatesohd(thangkt varchar, namkt varchar, tenmay varchar, loaixn varchar, maloai varchar)
    RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT COALESCE((SELECT max(c.stt) FROM current.capsoct c
                      WHERE c.thangkt = $1 AND c.namkt = $2 AND c.tenmay = $3 AND c.loaixn = $4 AND c.maloai = $5), 0) + 1
$$;
