/*
 * Runs SQL against a PostgreSQL connection held in the protected bsConn field. Query results come
 * back as DataTables, DataSets, single values, ArrayLists or Hashtables, and inserts, updates and
 * deletes are executed the same way. Most methods build a statement string from caller-supplied
 * table names, field names and criteria fragments, create an NpgsqlCommand on bsConn, and then
 * either fill a DataTable through an NpgsqlDataAdapter or read through an NpgsqlDataReader. The
 * aggregate helpers build a query and hand it to GetMultValues or GetOneValue, and several
 * key-based helpers also call GetKeyField to look up a key column. The PgInsert and PgUpdate
 * overloads that take no table name rely on a derived class having set TableName, arrField and
 * arrType beforehand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace DataAccess
{
    /// <summary>
    /// Abstract base with no constructor of its own, so a derived class must supply the connection
    /// and, for the table-bound insert and update overloads, the table description fields.
    /// Overloads that take an NpgsqlTransaction attach it to their command; the others run the
    /// command with no transaction set.
    /// </summary>
    public abstract class PgFunctions
    {
        #region Data Members..
        /// <summary>
        /// Connection used by every command built here. Nothing in this class assigns, opens or
        /// closes it, so a derived class has to provide it. The methods that call ExecuteReader or
        /// ExecuteNonQuery directly need it already open.
        /// </summary>
        protected NpgsqlConnection bsConn;
        /// <summary>
        /// Target table for PgInsert(object[]) and PgUpdate(string, object[]), the two overloads
        /// that take no table name argument.
        /// </summary>
        protected string TableName;
        /// <summary>
        /// Column list for the same two overloads; position i names the column that receives
        /// values[i] and is typed by arrType[i]. It stays null until a derived class sets it, and
        /// both overloads read its Length first.
        /// </summary>
        protected string[] arrField = null;
        /// <summary>
        /// Npgsql parameter types aligned by index with arrField; it needs at least as many entries
        /// as arrField, or binding the parameters throws.
        /// </summary>
        protected NpgsqlDbType[] arrType = null;
        #endregion
        //************************************************************************************************
        #region Query to plain DataTable
        /// <summary>
        /// Get DataTable lay thong tin trong bang dua tren cau lenh truyen vao
        /// </summary>
        /// <param name="pSelectString">Luu thong tin cau query</param>
        /// <returns>DataTable chua thong tin tim kiem</returns>
        public DataTable GetTable(string pSelectString)
        {
            // The statement text is run exactly as given, with no parameters attached.
            NpgsqlCommand bsComd = new NpgsqlCommand(pSelectString, bsConn);
            NpgsqlDataAdapter adap = new NpgsqlDataAdapter(bsComd);
            DataSet ds = new DataSet();
            // Fill adds one DataTable per result set, but only the first is returned. Any further
            // result sets are dropped, and a statement that yields no result set leaves Tables
            // empty, so indexing it throws.
            adap.Fill(ds);
            return ds.Tables[0];
        }
        /// <summary>
        /// Get DataSet lay thong tin trong bang dua tren cau lenh truyen vao hoac toan bo bang
        /// </summary>
        /// <returns>DataSet chua thong tin tim kiem</returns>
        public DataSet GetTable(string tableName, string pSelectString)
        {
            // Only an exact empty string selects the whole table; any other value, whitespace
            // included, is run as the query, and tableName is then used only to name the result
            // table.
            string select = "";
            if (pSelectString != "")
                select = pSelectString;
            else
            {
                select = "SELECT * FROM " + tableName;
            }
            NpgsqlCommand bsComd = new NpgsqlCommand(select, bsConn);
            NpgsqlDataAdapter adap = new NpgsqlDataAdapter(bsComd);
            DataSet ds = new DataSet();
            // With no table name, the adapter gives the result its default table name. Otherwise
            // the table is named with the upper-cased name, e.g. "items" becomes "ITEMS", so
            // callers must look it up by the upper-case form.
            if (tableName == "")
                adap.Fill(ds);
            else
                adap.Fill(ds, tableName.ToUpper());
            return ds;
        }
        #endregion
        //**********************************************************************************************
        #region DataDomain Aggregate Functions
        /// <summary>
        /// Return the value of a field from the first row matching the criteria
        /// </summary>
        public object Find(string field, string tableName, string criteria)
        {
            // A null criteria returns null without querying, while an empty string means no filter
            // at all. For example, Find("name", "items", "id = 5") runs "SELECT name FROM items
            // WHERE id = 5 ".
            if (criteria == null)
                return null;

            string selectString = "SELECT " + field + " FROM " + tableName;

            if (criteria != String.Empty)
            {
                selectString += " WHERE " + criteria + " ";
            }

            // field is reused as the reader column name, so it must match a column name or alias
            // that appears in the result, not only an expression.
            return GetOneValue(selectString, field);
        }
        #endregion
        //*********************************************************************************************
        #region Get Data Query

        public object GetOneValue(string selectStatement, string field)
        {
            // Stays null when the query returns no row. A row whose column is SQL NULL yields
            // DBNull instead, so callers can tell "no row" from "null value".
            object dataValue = null;
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                NpgsqlDataReader dataReader = dbCommand.ExecuteReader();
                // Only the first row is read; any later rows are ignored.
                if (dataReader.Read())
                    dataValue = dataReader[field];
                // The reader is closed on the success path before returning, so the connection can
                // run its next command.
                dataReader.Close();
                dataReader.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataValue;
        }
        /// <summary>
        /// Same as the overload above, but the command is created inside pTrans, so it sees that
        /// transaction's uncommitted changes.
        /// </summary>
        public object GetOneValue(string selectStatement, string field, NpgsqlTransaction pTrans)
        {
            object dataValue = null;
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn, pTrans);
                NpgsqlDataReader dataReader = dbCommand.ExecuteReader();
                if (dataReader.Read())
                    dataValue = dataReader[field];
                dataReader.Close();
                dataReader.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataValue;
        }
        /// <summary>
        /// Collects the named column from every row, in the order the reader returns them. A query
        /// with no rows gives an empty list.
        /// </summary>
        public ArrayList GetMultValues(string selectStatement, string field)
        {
            ArrayList arrData = new ArrayList();
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                NpgsqlDataReader dataReader = dbCommand.ExecuteReader();
                while (dataReader.Read())
                {
                    arrData.Add(dataReader[field]);
                }
                dataReader.Close();
            }
            catch
            {
                // Any failure, such as a bad statement or a missing column, returns null instead
                // of throwing. Callers must therefore tell null (error) apart from an empty list
                // (no rows).
                return null;
            }
            return arrData;
        }

        /// <summary>
        /// Get Thong tin trong tat ca cac cot cua one row
        /// </summary>
        public ArrayList GetOneRow(string selectStatement)
        {
            // Returns the values of every column of the first row, in column order.
            ArrayList arrData = new ArrayList();
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter(dbCommand);
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // Rows[0] throws when the query returns nothing, and the catch turns that into
                    // null. A null result therefore means either no matching row or an error.
                    arrData.Add(dt.Rows[0][i]);
                }
            }
            catch
            {
                return null;
            }
            return arrData;
        }
        /// <summary>
        /// Transaction variant of GetOneRow(string), with the same null-on-no-row behaviour.
        /// </summary>
        public ArrayList GetOneRow(string selectStatement, NpgsqlTransaction pTrans)
        {
            ArrayList arrData = new ArrayList();
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter(dbCommand);
                // The transaction is set after the adapter is built; this still takes effect
                // because the adapter runs this same command object.
                dbCommand.Transaction = pTrans;
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    arrData.Add(dt.Rows[0][i]);
                }
            }
            catch
            {
                return null;
            }
            return arrData;
        }

        /// <summary>
        /// Appends the WHERE clause itself, so selectStatement must not already contain one. Only
        /// the column side is upper-cased, so criteria must already be upper-case to match. For
        /// example, ("SELECT * FROM items", "code", "A1") runs "SELECT * FROM items WHERE
        /// upper(code)=:code" with :code bound to "A1".
        /// </summary>
        public ArrayList GetOneRow(string selectStatement, string field, string criteria)
        {
            ArrayList arrData = new ArrayList();
            try
            {
                selectStatement += " WHERE upper(" + field + ")=:" + field;
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                // The parameter takes the field's own name, so field must be a plain column name
                // that is also valid as a parameter name.
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = criteria;
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter(dbCommand);
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    arrData.Add(dt.Rows[0][i]);
                }
            }
            catch
            {
                return null;
            }
            return arrData;
        }
        /// <summary>
        /// Same lookup as the overload above, with an extra raw condition joined by AND.
        /// </summary>
        public ArrayList GetOneRow(string selectStatement, string field, string criteria, string criteriaAnd)
        {
            ArrayList arrData = new ArrayList();
            try
            {
                selectStatement += " WHERE upper(" + field + ")=:" + field;
                // An empty criteriaAnd adds nothing; any other text is appended verbatim after
                // AND.
                if (criteriaAnd != "")
                    selectStatement += " AND " + criteriaAnd;
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = criteria;
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter(dbCommand);
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    arrData.Add(dt.Rows[0][i]);
                }
            }
            catch
            {
                return null;
            }
            return arrData;
        }
        /// <summary>
        /// Get thong tin cot dau (khoa) va cot gia tri cua tat ca cac dong vao one HashTable
        /// </summary>
        public Hashtable GetColToH(string selectStatement)
        {
            // Builds a map from the first column of each row to its second column, except for rows
            // whose key text is "logo", which map to the third column.
            Hashtable tableData = new Hashtable();
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter();
                dataAdap.SelectCommand = dbCommand;
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                // A query with no rows leaves the returned Hashtable empty rather than null.
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // The key is compared by its text, so a DBNull key gives an empty string
                        // and takes the normal second-column branch.
                        if (dt.Rows[i][0]?.ToString() == "logo")
                        {
                            // A "logo" row requires at least three columns in the result;
                            // otherwise the index throws and the catch returns null for the whole
                            // map.
                            tableData.Add(dt.Rows[i][0], dt.Rows[i][2]);
                        }
                        else
                        {
                            // Hashtable.Add throws on a repeated key, so two rows with the same
                            // first-column value make the method return null.
                            tableData.Add(dt.Rows[i][0], dt.Rows[i][1]);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        tableData.Add(dt.Rows[i][0], "");
                    }
                }
            }
            catch
            {
                return null;
            }
            return tableData;
        }
        public Hashtable GetOneRowH(string selectStatement)
        {
            // Maps each column name to its value in the first row of the result; later rows are
            // ignored.
            Hashtable tableRow = new Hashtable();
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter();
                dataAdap.SelectCommand = dbCommand;
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Column names become the keys. A result with two columns of the same
                        // name, such as id from two joined tables, makes Add throw, and the method
                        // returns null.
                        tableRow.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else
                    tableRow = null;
            }
            catch
            {
                return null;
            }
            return tableRow;
        }
        /// <summary>
        /// Transaction variant of GetOneRowH(string), with the same null results.
        /// </summary>
        public Hashtable GetOneRowH(string selectStatement, NpgsqlTransaction pTrans)
        {
            Hashtable tableRow = new Hashtable();
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter();
                dataAdap.SelectCommand = dbCommand;
                // Set after the adapter takes the command; it still applies because both refer to
                // the same object.
                dbCommand.Transaction = pTrans;
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        tableRow.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else
                    tableRow = null;
            }
            catch
            {
                return null;
            }
            return tableRow;
        }
        /// <summary>
        /// Appends its own WHERE, so selectStatement must not contain one. The match is exact and
        /// case-sensitive here, unlike the upper() comparison in GetOneRow.
        /// </summary>
        public Hashtable GetOneRowH(string selectStatement, string field, string value)
        {
            Hashtable tableRow = new Hashtable();
            try
            {
                // For example, ("SELECT * FROM kho", "makho", "A") runs "SELECT * FROM kho WHERE
                // makho=:makho" with makho bound as varchar "A".
                selectStatement += " WHERE " + field + "=:" + field;
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = value;
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter(dbCommand);
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        tableRow.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else
                    tableRow = null;
            }
            catch
            {
                return null;
            }
            return tableRow;
        }
        /// <summary>
        /// Unlike the string overload, this one appends " and field=:field", so selectStatement
        /// must already end in a WHERE clause that this condition can extend.
        /// </summary>
        public Hashtable GetOneRowH(string selectStatement, string field, DateTime value)
        {
            selectStatement += " and  " + field + "=:" + field;
            Hashtable tableRow = new Hashtable();
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                // The value is bound with NpgsqlDbType.Date rather than as a timestamp.
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Date)).Value = value;
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter(dbCommand);
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        tableRow.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else
                    tableRow = null;
            }
            catch
            {
                return null;
            }
            return tableRow;
        }

        /// <summary>
        /// fields, types and values are aligned by index. Only fields and values are compared for
        /// length; a mismatch returns null before anything runs. types must be at least as long as
        /// fields.
        /// </summary>
        public Hashtable GetOneRowH(string selectStatement, string[] fields, NpgsqlDbType[] types, object[] values)
        {
            if (fields.Length != values.Length)
            {
                return null;
            }
            string addStr = "";
            for (int i = 0; i < fields.Length; i++)
            {
                // The first field gets plain equality even when its type is Date; only later Date
                // fields get the ::date cast on the column. For example, fields {code, day} with
                // types {Varchar, Date} append " WHERE code = :code AND day::date = :day".
                if (addStr == "")
                    addStr += " WHERE " + fields[i] + " = :" + fields[i];
                else
                {
                    // This loop runs outside the try, so a types array that is too short throws to
                    // the caller instead of returning null.
                    if (types[i] == NpgsqlDbType.Date)
                        addStr += " AND " + fields[i] + "::date = :" + fields[i];
                    else
                        addStr += " AND " + fields[i] + " = :" + fields[i];
                }
            }
            // An empty fields array appends nothing, so the query runs unfiltered and the first
            // row of the full result is returned.
            selectStatement += addStr;
            Hashtable tableRow = new Hashtable();
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                for (int i = 0; i < fields.Length; i++)
                {
                    dbCommand.Parameters.Add(":" + fields[i], types[i]).Value = values[i];
                }
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter(dbCommand);
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        tableRow.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else
                    tableRow = null;
            }
            catch
            {
                return null;
            }
            return tableRow;
        }

        /// <summary>
        /// Exact-match lookup like GetOneRowH(string, string, string), plus an optional raw
        /// condition.
        /// </summary>
        public Hashtable GetOneRowH(string selectStatement, string field, string value, string criteriaAnd)
        {
            Hashtable tableRow = new Hashtable();
            try
            {
                selectStatement += " WHERE " + field + "=:" + field;
                // An empty criteriaAnd adds nothing; any other text goes verbatim after AND.
                if (criteriaAnd != "")
                    selectStatement += " AND " + criteriaAnd;
                NpgsqlCommand dbCommand = new NpgsqlCommand(selectStatement, bsConn);
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = value;
                NpgsqlDataAdapter dataAdap = new NpgsqlDataAdapter(dbCommand);
                DataTable dt = new DataTable();
                dataAdap.Fill(dt);
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        tableRow.Add(dt.Columns[i].ColumnName, dt.Rows[0][i]);
                    }
                }
                else
                    tableRow = null;
            }
            catch
            {
                return null;
            }
            return tableRow;
        }

        /// <summary>
        /// Find All (all domains) where field name with a particular value in a specified table
        /// </summary>
        public ArrayList FindMult(string field, string table)
        {
            // The identifiers are wrapped in square brackets in the statement text. GetMultValues
            // still reads the column by the bare field name, and its null-on-failure result is
            // passed straight through.
            string selectString = "SELECT [" + field + "] FROM [" + table + "]";
            return GetMultValues(selectString, field);
        }
        public ArrayList FindMult(string field, string table, string criteria)
        {
            // Null criteria returns null without querying; any other value, an empty string
            // included, is wrapped as "WHERE (criteria)".
            if (criteria == null)
                return null;
            string selectString = "SELECT [" + field + "] FROM [" + table + "] WHERE (" + criteria + ")";
            return GetMultValues(selectString, field);
        }
        public ArrayList FindMult(string field, string table, string criteria, string sortField)
        {
            if (criteria == null)
                return null;
            // sortField is appended unbracketed and verbatim, so it may carry its own direction or
            // several columns.
            string selectString = "SELECT [" + field + "] FROM [" + table + "] WHERE (" + criteria + ") ORDER BY " + sortField;
            return GetMultValues(selectString, field);
        }
        public object DLookup(string field, string table, Guid primaryKey)
        {
            if (primaryKey.Equals(null))
                return null;

            // The key column is looked up through GetKeyField on each call, and the Guid is
            // embedded as a quoted literal. For table "kho" with key column "id", the statement is
            // "SELECT [field] FROM [kho] WHERE ([id] = '<guid text>')".
            string selectString = "SELECT [" + field + "] FROM [" + table + "] WHERE ([" + GetKeyField(table) + "] = '" + primaryKey.ToString() + "')";

            return GetOneValue(selectString, field);
        }
        /// <summary>
        /// Find the maximum Double type value of a given field and table
        /// </summary>
        /// <param name="field">The field to perform MAX aggregate function on</param>
        /// <param name="table">The table to perform MAX aggregate function on</param>
        /// <returns>MAX field value</returns>
        public double DMax(string field, string table)
        {
            // Null criteria means no WHERE clause.
            return DMax(field, table, null);
        }
        public double DMax(string field, string table, string criteria)
        {
            // -1 is returned only when the list is empty. TryParse resets maxValue to 0 when the
            // text does not parse, so a DBNull value, whose text is empty, yields 0 instead.
            double maxValue = -1;
            // Asks for one row ordered descending by the bracketed field, so the first value is
            // the largest.
            ArrayList maxV = DMax(field, table, criteria, 1, "[" + field + "]");
            if (maxV.Count > 0)
                double.TryParse(maxV[0].ToString(), out maxValue);
            return maxValue;
        }
        public ArrayList DMax(string field, string table, string criteria, int howMany, string orderField)
        {
            // Builds a TOP-n query ordered by orderField descending. For example, (f, t, null, 3,
            // "[f]") gives "SELECT TOP 3 [f] FROM [t] ORDER BY [f] DESC".
            string selectString = "SELECT TOP " + howMany.ToString() + " [" + field + "] FROM [" + table + "]";

            if (criteria != null)
                selectString += " WHERE " + criteria;

            selectString += " ORDER BY " + orderField + " DESC";

            return GetMultValues(selectString, field);
        }
        public double PgMax(string field, string table)
        {
            // Null criteria means no WHERE clause.
            return PgMax(field, table, null);
        }
        public double PgMax(string field, string table, string criteria)
        {
            // Returns 0 when the query fails (null list), returns no row, or gives text that does
            // not parse.
            double maxValue = 0;
            // Orders by the bare field name, so field must be valid unbracketed SQL.
            ArrayList maxV = PgMax(field, table, criteria, 1, field);
            if (maxV == null)
                return maxValue;
            if (maxV.Count > 0)
                double.TryParse(maxV[0].ToString(), out maxValue);
            return maxValue;
        }
        public ArrayList PgMax(string field, string table, string criteria,
            int howMany, string orderField)
        {
            // Uses LIMIT for the row count. For example, ("sl", "kho", "makho='A'") gives " SELECT
            // sl FROM kho WHERE makho='A' ORDER BY sl DESC LIMIT 1". PostgreSQL sorts NULLs first
            // in descending order, so a NULL in any matching row makes the first value DBNull, and
            // PgMax(field, table, criteria) returns 0.
            string selectString = " SELECT " + field + " FROM " + table;

            if (criteria != null)
                selectString += " WHERE " + criteria;

            selectString += " ORDER BY " + orderField + " DESC";
            selectString += " LIMIT " + howMany.ToString();

            return GetMultValues(selectString, field);
        }
        /// <summary>
        /// Find the minimum Double type value of a given field and table
        /// </summary>
        /// <param name="field">The field to perform Min aggregate function on</param>
        /// <param name="table">The table to perform Min aggregate function on</param>
        /// <returns>Min field value</returns>
        public double DMin(string field, string table)
        {
            // Null criteria means no WHERE clause.
            return DMin(field, table, null);
        }
        public double DMin(string field, string table, string criteria)
        {
            // -1 is returned only when no row comes back; unparseable or DBNull text becomes 0
            // through TryParse.
            double minValue = -1;
            // Orders ascending by the bracketed field, so the first value is the smallest.
            ArrayList minV = DMin(field, table, criteria, 1, "[" + field + "]");
            if (minV.Count > 0)
                double.TryParse(minV[0].ToString(), out minValue);
            return minValue;
        }
        public ArrayList DMin(string field, string table, string criteria, int howMany, string orderField)
        {
            // field and table are inserted unbracketed here, while the three-argument DMin passes
            // a bracketed orderField.
            string selectString = "SELECT TOP " + howMany.ToString() + " " + field + " FROM " + table;

            if (criteria != null)
                selectString += " WHERE " + criteria;

            // No direction is given, so the sort is ascending.
            selectString += " ORDER BY " + orderField;

            return GetMultValues(selectString, field);
        }

        /// <summary>
        /// Reads the key column of one row through GetKeyField and converts it to a Guid by parsing
        /// its text. The value must therefore be Guid-formatted, or the constructor throws.
        /// </summary>
        public Guid DFirst(string table)
        {
            return new Guid(DFirst(null, table, null).ToString());
        }
        public object DFirst(string field, string table)
        {
            // Null criteria means no WHERE clause.
            return DFirst(field, table, null);
        }
        public object DFirst(string field, string table, string criteria)
        {
            // Index 0 is taken from the list, so at least one row must come back or this throws.
            return DFirst(field, table, criteria, 1)[0];
        }
        /// <summary>
        /// A null field falls back to the table's key column. The query has no ORDER BY, so which
        /// row counts as first is whatever order the database returns.
        /// </summary>
        public ArrayList DFirst(string field, string table, string criteria, int howMany)
        {
            if (field == null)
                field = GetKeyField(table);

            string selectString = "SELECT TOP " + howMany.ToString() + " [" + field + "] FROM [" + table + "]";

            if (criteria != null)
                selectString += " WHERE " + criteria;
            return GetMultValues(selectString, field);
        }

        public Guid DLast(string table)
        {
            // Parses the key of the row with the highest AutoNumber into a Guid; DBInsert relies
            // on this to report the key of a row it just inserted.
            return new Guid(DLast(null, table, null).ToString());
        }
        public object DLast(string field, string table)
        {
            // Null criteria means no WHERE clause.
            return DLast(field, table, null);
        }
        public object DLast(string field, string table, string criteria)
        {
            // Index 0 is taken from the list, so at least one row must match.
            return DLast(field, table, criteria, 1)[0];
        }
        public ArrayList DLast(string field, string table, string criteria, int howMany)
        {
            // A null field falls back to the key column from GetKeyField.
            if (field == null)
                field = GetKeyField(table);

            string selectString = "SELECT TOP " + howMany.ToString() + " [" + field + "] FROM [" + table + "]";

            if (criteria != null)
                selectString += " WHERE " + criteria;

            // Rows are ranked by a column literally named AutoNumber, so the table must have one.
            // The first value returned belongs to the highest AutoNumber.
            selectString += " ORDER BY [AutoNumber] DESC";

            return GetMultValues(selectString, field);
        }

        /// <summary>
        /// Perform a SUM function on a table to find a numeric field total
        /// </summary>
        /// <param name="field">The field to SUM</param>
        /// <param name="table">The table to perform the SUM aggregate function on</param>
        /// <returns>Double type total</returns>
        public double DSum(string field, string table)
        {
            // Null criteria means no WHERE clause.
            return DSum(field, table, null);
        }
        public double DSum(string field, string table, string criteria)
        {
            // The aggregate is aliased SumField, which is the name GetOneValue reads back at the
            // end.
            string selectString = "SELECT ISNULL(SUM([" + field + "]),0) AS SumField FROM [" + table + "]";

            if (criteria != null)
                selectString += " WHERE " + criteria;

            // The value is turned into text and parsed as a double. A null from GetOneValue (no
            // row) or non-numeric text throws here instead of returning a default.
            return double.Parse(GetOneValue(selectString, "SumField").ToString());
        }
        /// <summary>
        /// Perform an AVERAGE function on a table to find a numeric field average
        /// </summary>
        /// <param name="field">The field to perform an AVERAGE function on</param>
        /// <returns>double type average</returns>
        public double DAverage(string field, string table)
        {
            // Null criteria means no WHERE clause.
            return DAverage(field, table, null);
        }
        public double DAverage(string field, string table, string criteria)
        {
            // Aliased AvgField so GetOneValue can read it by that name.
            string selectString = "SELECT isnull(AVG([" + field + "]),0) AS AvgField FROM [" + table + "]";

            if (criteria != null)
                selectString += " WHERE " + criteria;

            // Parsed the same way as DSum; text that does not parse throws.
            return double.Parse(GetOneValue(selectString, "AvgField").ToString());
        }
        /// <summary>
        /// Get a count of all records in a given domain
        /// </summary>
        /// <param name="table">The table to count rows from</param>
        /// <returns>integer count value</returns>
        public int DCount(string table)
        {
            // "*" counts rows rather than non-null values of a column.
            return DCount("*", table, null);
        }
        public int DCount(string field, string table)
        {
            // Counting a named column skips rows where that column is NULL.
            return DCount(field, table, null);
        }
        public int DCount(string field, string table, string criteria)
        {
            // "*" is left bare because bracketing it would turn it into a column name. For
            // example, ("id", "kho", "x=1") gives "SELECT isnull(COUNT([id]),0) AS CountField FROM
            // [kho] WHERE x=1".
            if (!field.Equals("*"))
                field = "[" + field + "]";

            string selectString = "SELECT isnull(COUNT(" + field + "),0) AS CountField FROM [" + table + "]";

            if (criteria != null)
                selectString += " WHERE " + criteria;

            // The count is parsed from the text of the CountField value.
            return int.Parse(GetOneValue(selectString, "CountField").ToString());
        }
        public int PgDCount(string field, string table, string criteria)
        {
            if (!field.Equals("*"))
                field = "[" + field + "]";

            // Same count as DCount, with NULL mapped to 0 through a CASE expression instead of
            // isnull.
            string selectString = "SELECT case WHEN COUNT(" + field + ") is null then 0 else COUNT(" + field + ") end as CountField FROM [" + table + "]";

            if (criteria != null)
                selectString += " WHERE " + criteria;

            return int.Parse(GetOneValue(selectString, "CountField").ToString());
        }

        public int DUpdate(string field, string table, string criteria, string newValue)
        {
            int rows = -1;
            // newValue is inserted as raw SQL text, so string values must carry their own quotes,
            // e.g. "'abc'", while numbers are passed as "5".
            string updateString = "UPDATE [" + table + "] SET [" + field + "] = " + newValue;

            // Null criteria updates every row of the table; otherwise the criteria is wrapped in
            // parentheses after WHERE.
            if (criteria != null)
                updateString += " WHERE (" + criteria + ")";

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(updateString, bsConn);
                // Returns the affected-row count reported by ExecuteNonQuery; errors propagate as
                // exceptions.
                rows = dbCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rows;
        }
        /// <summary>
        /// Thực hiện lệnh update
        /// </summary>
        /// <param name="pUpdateString">Chuỗi chứa lệnh cần thực hiện</param>
        /// <param name="pTrans">Transaction thực hiện</param>
        public bool PgUpdate(string pUpdateString, NpgsqlTransaction pTrans)
        {
            // The statement runs verbatim inside pTrans. Any error is rethrown, so callers never
            // receive false; success is the only non-exception result.
            bool retVal = false;
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(pUpdateString, bsConn);
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                retVal = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return retVal;
        }
        /// <summary>
        /// Thực hiện lệnh update có khóa update
        /// </summary>
        /// <param name="pKeyUpdate">Khóa sẽ update</param>
        /// <param name="values">Object chứa dữ liệu tương ứng với field sẽ update</param>
        public bool PgUpdate(string pKeyUpdate, object[] values)
        {
            bool updated = false;
            try
            {
                // A length mismatch returns false without touching the database.
                if (arrField.Length != values.Length)
                {
                    return updated;
                }
                string Fields = "";
                for (int i = 0; i < arrField.Length; i++)
                {
                    // The key column is left out of the SET list by a case-insensitive comparison.
                    // For example, arrField {code, name, price} with key "code" gives "update T
                    // set name = :name,price = :price where code = :code".
                    if (arrField[i].ToUpper() == pKeyUpdate.ToUpper())
                        continue;
                    if (Fields == "")
                    {
                        Fields = arrField[i] + " = :" + arrField[i];
                    }
                    else
                    {
                        Fields += "," + arrField[i] + " = :" + arrField[i];
                    }
                }
                string strInsert = "update " + TableName + " set " + Fields + " where " + pKeyUpdate + " = :" + pKeyUpdate;
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                for (int i = 0; i < arrField.Length; i++)
                {
                    // Every arrField entry, the key included, gets a parameter, so pKeyUpdate must
                    // be one of arrField for the WHERE placeholder to be bound. Null values become
                    // DBNull and write SQL NULL.
                    dbCommand.Parameters.Add(":" + arrField[i], arrType[i]).Value = values[i] ?? DBNull.Value;
                }
                dbCommand.ExecuteNonQuery();
                updated = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return updated;
        }
        /// <summary>
        /// Thực hiện update có khóa update
        /// </summary>
        /// <param name="pTableName">Table cần thực hiện</param>
        /// <param name="fieldsname">Danh sách field sẽ thực hiện</param>
        /// <param name="pKeyUpdate">Khóa sẽ update</param>
        /// <param name="values">Object chứa dữ liệu tương ứng với field sẽ update</param>
        public bool PgUpdate(string pTableName, string pKeyUpdate, string[] fieldsname, NpgsqlDbType[] pType, object[] values)
        {
            // There is no length check here: pType and values must each have at least
            // fieldsname.Length entries, or an index error propagates. pKeyUpdate must appear in
            // fieldsname to get a parameter.
            try
            {
                string Fields = "";
                for (int i = 0; i < fieldsname.Length; i++)
                {
                    // The key is excluded from SET by a case-insensitive comparison, the same as
                    // the table-bound overload.
                    if (fieldsname[i].ToUpper() == pKeyUpdate.ToUpper())
                        continue;
                    if (Fields == "")
                    {
                        Fields = fieldsname[i] + " = :" + fieldsname[i];
                    }
                    else
                    {
                        Fields += "," + fieldsname[i] + " = :" + fieldsname[i];
                    }
                }
                string strInsert = "update " + pTableName + " set " + Fields + " where " + pKeyUpdate + " = :" + pKeyUpdate;
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                for (int i = 0; i < fieldsname.Length; i++)
                {
                    // Null values are sent as DBNull, which writes SQL NULL into the column.
                    dbCommand.Parameters.Add(":" + fieldsname[i], pType[i]).Value = values[i] ?? DBNull.Value;
                }
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// pKeyUpdate must be the leading entries of fieldsname in the same order, compared
        /// case-insensitively; any mismatch returns false without querying. For example, keys
        /// {sohd, mahh} with fields {sohd, mahh, soluong} give "update T set soluong =:soluong
        /// where sohd = :sohd and mahh = :mahh".
        /// </summary>
        public bool PgUpdate(string pTableName, string[] pKeyUpdate, string[] fieldsname, object[] values, NpgsqlTransaction pTrans)
        {
            try
            {
                string criteria = "";
                for (int i = 0; i < pKeyUpdate.Length; i++)
                {
                    if (fieldsname[i].ToUpper() == pKeyUpdate[i].ToUpper())
                    {
                        if (criteria == "")
                        {
                            criteria = pKeyUpdate[i] + " = :" + pKeyUpdate[i];
                        }
                        else
                        {
                            criteria = criteria + " and " + pKeyUpdate[i] + " = :" + pKeyUpdate[i];
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                string Fields = "";
                // The exclusion here is an exact, case-sensitive Contains. A key spelled with
                // different case passes the check above but also stays in the SET list.
                var otherFields = fieldsname.Where(x => !pKeyUpdate.Contains(x)).Select(x => x);
                var fieldNameArr = otherFields.ToArray();
                for (int i = 0; i < fieldNameArr.Length; i++)
                {
                    if (Fields == "")
                    {
                        Fields = fieldNameArr[i] + " =:" + fieldNameArr[i];
                    }
                    else
                    {
                        Fields = Fields + " , " + fieldNameArr[i] + " =:" + fieldNameArr[i];
                    }
                }
                string strInsert = "update " + pTableName + " set " + Fields + " where " + criteria;
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                for (int i = 0; i < fieldsname.Length; i++)
                {
                    // AddWithValue infers each parameter's type from its value; every field, keys
                    // included, gets a parameter named exactly as the field.
                    dbCommand.Parameters.AddWithValue(fieldsname[i], values[i] ?? DBNull.Value);
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Same key check, SET list and binding as the overload above. Parameters are added with
        /// AddWithValue, so their types come from the values.
        /// </summary>
        public bool PgUpdate(string pTableName, string[] pKeyUpdate, string[] fieldsname, NpgsqlDbType[] pType, object[] values, NpgsqlTransaction pTrans)
        {
            try
            {
                string criteria = "";
                for (int i = 0; i < pKeyUpdate.Length; i++)
                {
                    // A key that is not at the same position in fieldsname makes the method return
                    // false before any SQL is built.
                    if (fieldsname[i].ToUpper() == pKeyUpdate[i].ToUpper())
                    {
                        if (criteria == "")
                        {
                            criteria = pKeyUpdate[i] + " = :" + pKeyUpdate[i];
                        }
                        else
                        {
                            criteria = criteria + " and " + pKeyUpdate[i] + " = :" + pKeyUpdate[i];
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                string Fields = "";
                var otherFields = fieldsname.Where(x => !pKeyUpdate.Contains(x)).Select(x => x);
                var fieldNameArr = otherFields.ToArray();
                for (int i = 0; i < fieldNameArr.Length; i++)
                {
                    if (Fields == "")
                    {
                        Fields = fieldNameArr[i] + " =:" + fieldNameArr[i];
                    }
                    else
                    {
                        Fields = Fields + " , " + fieldNameArr[i] + " =:" + fieldNameArr[i];
                    }
                }
                string strInsert = "update " + pTableName + " set " + Fields + " where " + criteria;
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                for (int i = 0; i < fieldsname.Length; i++)
                {
                    dbCommand.Parameters.AddWithValue(fieldsname[i], values[i] ?? DBNull.Value);
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Key check as in the overloads above, but the SET list here includes every field, key
        /// columns too, so each key column is set to its own value.
        /// </summary>
        public bool PgUpdate(string pTableName, string[] pKeyUpdate, string[] fieldsname, NpgsqlDbType[] pType, object[] values, string pDieuKienPhu, NpgsqlTransaction pTrans)
        {
            try
            {
                string criteria = "";
                for (int i = 0; i < pKeyUpdate.Length; i++)
                {
                    if (fieldsname[i].ToUpper() == pKeyUpdate[i].ToUpper())
                    {
                        if (criteria == "")
                        {
                            criteria = pKeyUpdate[i] + " = :" + pKeyUpdate[i];
                        }
                        else
                        {
                            criteria = criteria + " and " + pKeyUpdate[i] + " = :" + pKeyUpdate[i];
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                string Fields = "";
                for (int i = 0; i < fieldsname.Length; i++)
                {
                    if (Fields == "")
                    {
                        Fields = fieldsname[i] + " =:" + fieldsname[i];
                    }
                    else
                    {
                        Fields = Fields + " , " + fieldsname[i] + " =:" + fieldsname[i];
                    }
                }
                string strInsert = "update " + pTableName + " set " + Fields + " where " + criteria;
                // An empty pDieuKienPhu adds nothing; other text is appended verbatim after " and
                // ".
                if (pDieuKienPhu != "")
                    strInsert += " and " + pDieuKienPhu;
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                for (int i = 0; i < fieldsname.Length; i++)
                {
                    // Typed parameters from pType are used here; nulls become DBNull.
                    dbCommand.Parameters.Add(":" + fieldsname[i], pType[i]).Value = values[i] ?? DBNull.Value;
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        #endregion
        //***************************************************************************************************
        #region Insert Update Delete Functions

        /// <summary>
        /// Insert a row into a table and return its guid
        /// </summary>
        /// <param name="fieldNames">Array of field names to insert values to</param>
        /// <param name="table">The table to perform the insert on</param>
        /// <param name="values">Array of values to be inserted</param>
        /// <param name="userID">The user stored with the row</param>
        /// <returns>A GUID datatype the inserted </returns>
        public Guid DBInsert(string[] fieldNames, string table, object[] values, Guid userID)
        {
            int rows = -1;

            // A length mismatch returns Guid.Empty without running anything.
            if (fieldNames.Length != values.Length)
                return new Guid();

            string fields = "";
            string newvalues = "";
            List<int> valueIndexes = new List<int>();
            for (int i = 0; i < fieldNames.Length; i++)
            {
                // Entries named "[User]" or "RegDate" are skipped. Placeholders keep the original
                // index, so fieldNames {a, RegDate, b} give "[a], [b], [User]" with values ":p0,
                // :p2, '<userID>'".
                if (fieldNames[i] != "[User]" && fieldNames[i] != "RegDate")
                {
                    fields += "[" + fieldNames[i] + "], ";
                    newvalues += ":p" + i.ToString() + ", ";
                    valueIndexes.Add(i);
                }
            }
            // The User column is always appended last, with userID embedded as a quoted literal
            // rather than a parameter.
            fields += "[User]";
            newvalues += "'" + userID.ToString() + "'";
            string strInsert = "INSERT INTO [" + table +
                                                            "] (" + fields + ") VALUES (" + newvalues + ")";
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                foreach (int i in valueIndexes)
                {
                    dbCommand.Parameters.AddWithValue("p" + i.ToString(), values[i]);
                }
                rows = dbCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Failures are written to the console and swallowed; rows stays -1, so the method
                // falls through to return Guid.Empty.
                Console.WriteLine(e.Message + "\nInsert Command was: " + strInsert);
            }

            //Since inserting an identity column is not supported, the identity is assumed
            if (rows == 1)
                return DLast(table);

            // Guid.Empty covers a length mismatch, a failed insert, and an affected-row count
            // other than 1.
            return new Guid();
        }
        /// <summary>
        /// Insert record vào db
        /// </summary>
        /// <param name="pField_criteria">Field where</param>
        /// <param name="pValue_criteria">Gia tri where cueng la gia tri lay theo</param>
        public bool PgInsertInTo(string pDich, string pNguon, string pField_criteria, string pValue_criteria, NpgsqlTransaction pTrans)
        {
            try
            {
                // With a criteria column, only source rows matching pValue_criteria and with xoa =
                // 0 are copied. An empty pField_criteria copies every source row, whatever its xoa
                // value.
                string where = "";
                if (pField_criteria != "")
                    where = " where " + pNguon + "." + pField_criteria + "=:" + pField_criteria + " and xoa = 0";
                // The column mapping is fixed: giaban goes to giaxuat, khole to khocp and tutruc
                // to madv, while the remaining columns keep their names. Both tables must have
                // these columns.
                string strInsert = " insert into " + pDich + " (mahh, giavat, giaxuat, handung, soluong, sohd, loaixn, tenmay, cachuong, khocp, madv)" +
                    "  select mahh, giavat, giaban, handung, soluong, sohd, loaixn, tenmay, cachuong, khole, tutruc" +
                    " from " + pNguon + where;
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                // The parameter is added only when the WHERE clause containing its placeholder was
                // built.
                if (pField_criteria != "")
                    dbCommand.Parameters.Add(new NpgsqlParameter(pField_criteria, NpgsqlDbType.Varchar)).Value = pValue_criteria;
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Thuc hien insert record voi chuoi lenh truyen vao
        /// </summary>
        /// <param name="strInsertString">Chuoi luu thong tin insert</param>
        /// <param name="pTrans">Transaction thuc hien insert</param>
        public bool PgInsert(string strInsertString, NpgsqlTransaction pTrans)
        {
            try
            {
                // Runs the given statement verbatim inside pTrans. It returns true on success;
                // errors are rethrown, so false is never returned.
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsertString, bsConn);
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Thuc hien insert record vao bang hien tai theo danh sach field
        /// </summary>
        /// <param name="values">Gia tri tuong ung voi tung field</param>
        public bool PgInsert(object[] values)
        {
            try
            {
                // A length mismatch against arrField returns false without querying.
                if (arrField.Length != values.Length)
                {
                    return false;
                }
                string Fields = "";
                string NewValue = "";
                // Builds the column list and matching placeholders. For example, arrField {code,
                // name} gives "insert into T(code,name) values (:code,:name)".
                for (int i = 0; i < arrField.Length; i++)
                {
                    if (i == 0)
                    {
                        Fields = arrField[i];
                        NewValue = ":" + arrField[i];
                    }
                    else
                    {
                        Fields = Fields + "," + arrField[i];
                        NewValue = NewValue + ",:" + arrField[i];
                    }
                }
                string strInsert = "insert into " + TableName + "(" + Fields + ") values (" + NewValue + ")";
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                for (int i = 0; i < arrField.Length; i++)
                {
                    // Types come from arrType by position; null values become DBNull and insert
                    // SQL NULL.
                    dbCommand.Parameters.Add(":" + arrField[i], arrType[i]).Value = values[i] ?? DBNull.Value;
                }
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool PgInsert(string tableName, string[] fieldNames, NpgsqlDbType[] fieldTypes, object[] values)
        {
            try
            {
                // Only names and values are compared; fieldTypes must be at least as long as
                // fieldNames, or binding throws.
                if (fieldNames.Length != values.Length)
                {
                    return false;
                }
                string Fields = "";
                string NewValue = "";
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    if (i == 0)
                    {
                        Fields = fieldNames[i];
                        NewValue = ":" + fieldNames[i];
                    }
                    else
                    {
                        Fields = Fields + "," + fieldNames[i];
                        NewValue = NewValue + ",:" + fieldNames[i];
                    }
                }
                string strInsert = "insert into " + tableName + "(" + Fields + ") values (" + NewValue + ")";
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    // Null values are sent as DBNull.
                    dbCommand.Parameters.Add(":" + fieldNames[i], fieldTypes[i]).Value = values[i] ?? DBNull.Value;
                }
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool PgInsert(string tableName, string[] fieldNames, object[] values, NpgsqlTransaction pTrans)
        {
            try
            {
                // No length check: values must have at least fieldNames.Length entries, or the
                // binding loop throws.
                string Fields = "";
                string NewValue = "";
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    if (i == 0)
                    {
                        Fields = fieldNames[i];
                        NewValue = ":" + fieldNames[i];
                    }
                    else
                    {
                        Fields = Fields + "," + fieldNames[i];
                        NewValue = NewValue + ",:" + fieldNames[i];
                    }
                }
                string strInsert = "insert into " + tableName + "(" + Fields + ") values (" + NewValue + ");";
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    // AddWithValue infers each parameter's type from its value; nulls become
                    // DBNull.
                    dbCommand.Parameters.AddWithValue(fieldNames[i], values[i] ?? DBNull.Value);
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public bool PgInsert(string tableName, string[] fieldNames, NpgsqlDbType[] fieldTypes, object[] values, NpgsqlTransaction pTrans)
        {
            try
            {
                // Builds the same column and placeholder lists as the overload above.
                string Fields = "";
                string NewValue = "";
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    if (i == 0)
                    {
                        Fields = fieldNames[i];
                        NewValue = ":" + fieldNames[i];
                    }
                    else
                    {
                        Fields = Fields + "," + fieldNames[i];
                        NewValue = NewValue + ",:" + fieldNames[i];
                    }
                }
                string strInsert = "insert into " + tableName + "(" + Fields + ") values (" + NewValue + ");";
                NpgsqlCommand dbCommand = new NpgsqlCommand(strInsert, bsConn);
                for (int i = 0; i < fieldNames.Length; i++)
                {
                    // Parameters are added with AddWithValue, so their types come from the values
                    // rather than from fieldTypes.
                    dbCommand.Parameters.AddWithValue(fieldNames[i], values[i] ?? DBNull.Value);
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Delete a row from a table by its primary key
        /// </summary>
        /// <param name="primaryKey">The primary key value (where clause) to use in the delete</param>
        /// <param name="table">The table to perform the delete on</param>
        /// <returns>Interger value of rows affected</returns>
        public int DBDelete(Guid primaryKey, string table)
        {
            int rows = -1;
            // An empty or null table name returns -1 without querying.
            if (string.IsNullOrEmpty(table))
                return rows;
            // The key column comes from GetKeyField and the Guid is embedded as a quoted literal.
            // The result is the affected-row count, normally 0 or 1.
            string strDelete = "DELETE FROM [" + table + "] WHERE [" + GetKeyField(table) + "] = '" + primaryKey.ToString() + "'";

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(strDelete, bsConn);
                rows = dbCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rows;
        }
        /// <summary>
        /// Delete list of domain data
        /// </summary>
        /// <param name="primaryKeys">A list of primary keys to remove</param>
        /// <param name="table">The record source table from which to remove these items</param>
        public int DBDelete(Guid[] primaryKeys, string table)
        {
            int rows = -1;
            // An empty key array or missing table name returns -1 without querying.
            if (primaryKeys.Length < 1 || string.IsNullOrEmpty(table))
                return rows;
            string pkName = GetKeyField(table);
            string strDelete = "DELETE FROM " + table + " WHERE";

            // Each key adds one OR term. For example, two keys give "DELETE FROM t WHERE (id =
            // 'g1') OR (id = 'g2') OR" before the trim.
            foreach (Guid pk in primaryKeys)
                strDelete += " (" + pkName + " = '" + pk.ToString() + "') OR";

            // Cuts the final three characters, " OR", so the statement ends on the last
            // parenthesised term.
            strDelete = strDelete.Substring(0, (strDelete.Length - 3));

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(strDelete, bsConn);
                rows = dbCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rows;
        }
        /// <summary>
        /// Delete the items matching a criteria
        /// </summary>
        /// <param name="criteria">The where clause selecting the items to remove</param>
        /// <param name="table">The table to issue this delete upon</param>
        public int DBDelete(string criteria, string table)
        {
            int rows = -1;
            // Empty criteria returns -1, so this overload cannot issue a DELETE without a WHERE
            // clause.
            if (string.IsNullOrEmpty(criteria) || string.IsNullOrEmpty(table))
                return rows;
            // criteria is inserted verbatim after WHERE; the return value is the affected-row
            // count.
            string strDelete = "DELETE FROM " + table + " WHERE " + criteria;

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(strDelete, bsConn);
                rows = dbCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rows;
        }

        /// <summary>
        /// Xoa record voi dieu kien truyen vao
        /// </summary>
        /// <param name="strDeleteString">Chuoi chua ten bang va dieu kien delete</param>
        /// <param name="pTrans">Transaction thuc hien delete</param>
        public bool PgDelete(string strDeleteString, NpgsqlTransaction pTrans)
        {
            bool retVal = false;
            try
            {
                // Runs the given delete statement verbatim inside pTrans; errors are rethrown
                // instead of returning false.
                NpgsqlCommand dbCommand = new NpgsqlCommand(strDeleteString, bsConn);
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                retVal = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return retVal;
        }
        public bool PgDelete(string tableName, string field, string valueDelete)
        {
            bool retVal = false;
            // For example, ("kho", "makho", "A") runs "DELETE FROM kho WHERE makho = :makho".
            string strDeleteString = "DELETE FROM " + tableName + " WHERE " + field + " = :" + field;
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(strDeleteString, bsConn);
                // A null valueDelete is sent as an empty string, so it deletes rows whose field
                // equals '' rather than rows where the field is NULL.
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = valueDelete ?? "";
                dbCommand.ExecuteNonQuery();
                retVal = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return retVal;
        }
        public bool PgDelete(string tableName, string field, string valueDelete, NpgsqlTransaction pTrans)
        {
            bool retVal = false;
            string strDeleteString = "DELETE FROM " + tableName + " WHERE " + field + " = :" + field;
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(strDeleteString, bsConn);
                // Same null-to-empty-string rule as the overload above, but run inside pTrans.
                dbCommand.Parameters.Add(new NpgsqlParameter(field, NpgsqlDbType.Varchar)).Value = valueDelete ?? "";
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                retVal = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return retVal;
        }
        public bool PgDelete(string tableName, string[] field, object[] valueDelete, NpgsqlTransaction pTrans)
        {
            bool retVal = false;
            string criteria = "";
            // Every field/value pair is joined with AND. For example, {sohd, mahh} gives "DELETE
            // FROM T WHERE sohd = :sohd and mahh = :mahh".
            for (int i = 0; i < field.Length; i++)
            {
                if (criteria == "")
                {
                    criteria = field[i] + " = :" + field[i];
                }
                else
                {
                    criteria = criteria + " and " + field[i] + " = :" + field[i];
                }
            }
            string strDeleteString = "DELETE FROM " + tableName + " WHERE " + criteria;
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(strDeleteString, bsConn);
                for (int i = 0; i < field.Length; i++)
                {
                    // Values are bound by position with inferred types; valueDelete needs at least
                    // field.Length entries.
                    dbCommand.Parameters.AddWithValue(field[i], valueDelete[i]);
                }
                dbCommand.Transaction = pTrans;
                dbCommand.ExecuteNonQuery();
                retVal = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return retVal;
        }

        #endregion
        //***************************************************************************************************
        #region Execute Functions

        /// <summary>
        /// Get back the primary key field name for a given table
        /// </summary>
        /// <param name="tableName">The table whose primary key we are interested in</param>
        /// <returns>string value of the PK column name</returns>
        public string GetKeyField(string tableName)
        {
            // Asks the catalog views for the column of the named table's key constraint, binding
            // the table name as a parameter.
            string selectString = @"(SELECT c.name AS COLUMN_NAME
FROM     sys.key_constraints AS k INNER JOIN
                  sys.tables AS t ON t.object_id = k.parent_object_id INNER JOIN
                  sys.index_columns AS ic ON ic.object_id = t.object_id AND ic.index_id = k.unique_index_id INNER JOIN
                  sys.columns AS c ON c.object_id = t.object_id AND c.column_id = ic.column_id
WHERE  (t.name = :tableName))";
            object dataValue = null;
            NpgsqlCommand dbCommand = new NpgsqlCommand(selectString, bsConn);
            // A null tableName is bound as an empty string.
            dbCommand.Parameters.Add(new NpgsqlParameter("tableName", NpgsqlDbType.Varchar)).Value = tableName ?? "";
            NpgsqlDataReader dataReader = dbCommand.ExecuteReader();
            // Only the first row is read, so for a key made of several columns just one column
            // name comes back.
            if (dataReader.Read())
                dataValue = dataReader["COLUMN_NAME"];
            dataReader.Close();
            dataReader.Dispose();
            // When no row comes back, dataValue stays null and ToString throws, so callers get an
            // exception instead of an empty name.
            return dataValue.ToString();
        }

        /// <summary>
        /// Execute a query that returns data to a reader and collect every row
        /// </summary>
        /// <param name="commandText">The Sql Command to execute</param>
        /// <returns>An array of Dictionaries with KeyValue Pair {column_name, values}</returns>
        public ArrayList ExecuteReaderQuery(string commandText)
        {
            // Each row becomes a Dictionary mapping column name to the text of its value. DBNull
            // turns into an empty string, and the whole list of dictionaries is returned.
            ArrayList data = new ArrayList();
            NpgsqlDataReader dataReader = null;
            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(commandText, bsConn);
                dataReader = dbCommand.ExecuteReader();
                while (dataReader.Read())
                {
                    Dictionary<string, string> dlist = new Dictionary<string, string>(dataReader.FieldCount);
                    for (int i = 0; i < dataReader.FieldCount; i++)
                        dlist.Add(dataReader.GetName(i), dataReader[i].ToString());

                    data.Add(dlist);
                }
                dataReader.Close();
            }
            catch (Exception ex)
            {
                // Closes the reader before rethrowing, so the connection is not left with an open
                // reader after a failure.
                dataReader?.Close();
                throw ex;
            }

            return data;
        }
        /// <summary>
        /// Execute a command string
        /// </summary>
        /// <param name="commandText">The sql commandText to execute</param>
        /// <returns>The number of rows affected by the execution of this command</returns>
        public int ExecuteNonReader(string commandText)
        {
            int rows = -1;
            // An empty or null command returns -1 without touching the database.
            if (string.IsNullOrEmpty(commandText))
                return rows;

            try
            {
                NpgsqlCommand dbCommand = new NpgsqlCommand(commandText, bsConn);

                // Returns the count ExecuteNonQuery reports for the statement; errors propagate to
                // the caller.
                rows = dbCommand.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return rows;
        }
        #endregion
    }
}
