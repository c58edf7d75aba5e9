-- current.sumtext(text): aggregate that joins the texts of a group one after another.
CREATE AGGREGATE current.sumtext(text) (SFUNC = textcat, STYPE = text, INITCOND = '');
