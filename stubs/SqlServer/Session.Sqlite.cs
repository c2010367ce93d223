// Stands in for SQL Server (the till's local database): runs statements on SQLite, maps SQLite's
// errors to SQL Server's error numbers and tells the client the T-SQL type of each result column.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SQLitePCL;

namespace SqlServerStub
{
    public partial class Session
    {
        private long m_schemaVersion = -1;

        /// <summary>Forgets the cached column types when any connection changed the schema.</summary>
        private void CheckSchema()
        {
            long v = (long)Query("PRAGMA main.schema_version").rows[0][0];
            if (v == m_schemaVersion) return;
            m_schemaVersion = v;
            m_columnTypes = null;
            m_identity.Clear();
        }

        private readonly Dictionary<string, string> m_identity = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public class Result
        {
            public string[] columns = new string[0], decl, origin;
            public List<object[]> rows = new List<object[]>();
            public long changes;
        }

        /// <summary>Runs SQL text (statements one after the other) without parameters.</summary>
        private void Exec(string sql)
        {
            while (!string.IsNullOrWhiteSpace(sql)) sql = Step(sql, null);
        }

        private Result Query(string sql)
        {
            var r = new Result();
            string tail = Step(sql, r);
            if (!string.IsNullOrWhiteSpace(tail)) throw new SqlErrorException(102, "Incorrect syntax near '" + tail.Trim() + "'.");
            return r;
        }

        private string Step(string sql, Result r)
        {
            sqlite3 db = m_db.Handle;
            int rc = raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt, out string tail);
            if (rc != raw.SQLITE_OK) throw Error(raw.sqlite3_errmsg(db).utf8_to_string(), sql);
            using (stmt)
            {
                if (stmt == null || stmt.IsInvalid) return tail;
                int nParams = raw.sqlite3_bind_parameter_count(stmt);
                for (int i = 1; i <= nParams; i++)
                {
                    string name = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
                    if (name == null || !m_vars.TryGetValue(name.ToLowerInvariant(), out object v))
                        throw new SqlErrorException(137, "Must declare the scalar variable \"" + name + "\".");
                    switch (v)
                    {
                        case null: case DBNull _: raw.sqlite3_bind_null(stmt, i); break;
                        case long l: raw.sqlite3_bind_int64(stmt, i, l); break;
                        case double d: raw.sqlite3_bind_double(stmt, i, d); break;
                        case byte[] b: raw.sqlite3_bind_blob(stmt, i, b); break;
                        default: raw.sqlite3_bind_text(stmt, i, Values.ToText(v)); break;
                    }
                }
                int nCols = raw.sqlite3_column_count(stmt);
                if (r != null && nCols > 0)
                {
                    r.columns = new string[nCols]; r.decl = new string[nCols]; r.origin = new string[nCols];
                    for (int i = 0; i < nCols; i++)
                    {
                        r.columns[i] = raw.sqlite3_column_name(stmt, i).utf8_to_string();
                        r.decl[i] = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
                        r.origin[i] = raw.sqlite3_column_origin_name(stmt, i).utf8_to_string();
                    }
                }
                while (true)
                {
                    rc = raw.sqlite3_step(stmt);
                    if (rc == raw.SQLITE_DONE) break;
                    if (rc != raw.SQLITE_ROW) throw Error(raw.sqlite3_errmsg(db).utf8_to_string(), sql);
                    if (r == null) continue;
                    var row = new object[nCols];
                    for (int i = 0; i < nCols; i++)
                    {
                        switch (raw.sqlite3_column_type(stmt, i))
                        {
                            case raw.SQLITE_INTEGER: row[i] = raw.sqlite3_column_int64(stmt, i); break;
                            case raw.SQLITE_FLOAT: row[i] = raw.sqlite3_column_double(stmt, i); break;
                            case raw.SQLITE_TEXT: row[i] = raw.sqlite3_column_text(stmt, i).utf8_to_string(); break;
                            case raw.SQLITE_BLOB: row[i] = raw.sqlite3_column_blob(stmt, i).ToArray(); break;
                            default: row[i] = DBNull.Value; break;
                        }
                    }
                    r.rows.Add(row);
                }
                if (r != null) r.changes = nCols == 0 ? raw.sqlite3_changes(db) : 0;
            }
            return tail;
        }

        private SqlErrorException Error(string msg, string sql)
        {
            Server.Log(Spid + " SQLITE " + msg + " IN " + sql);
            Match m;
            if ((m = Regex.Match(msg, @"^no such table: (?:\w+\.)?(.+)$")).Success) return new SqlErrorException(208, "Invalid object name '" + m.Groups[1].Value + "'.");
            if ((m = Regex.Match(msg, @"^no such column: (.+)$")).Success) return new SqlErrorException(207, "Invalid column name '" + m.Groups[1].Value + "'.");
            // SQLite reports primary key and unique index violations the same way, so both become
            // 2601 here. SQL Server gives 2627 for a PRIMARY KEY or UNIQUE constraint. This
            // message also names the columns rather than the index, and leaves out SQL Server's
            // closing sentence with the duplicate key value.
            if ((m = Regex.Match(msg, @"^UNIQUE constraint failed: (\w+)\.(.+)$")).Success)
                return new SqlErrorException(2601, "Cannot insert duplicate key row in object 'dbo." + m.Groups[1].Value + "' with unique index on (" + m.Groups[2].Value + ").");
            if ((m = Regex.Match(msg, @"^NOT NULL constraint failed: (\w+)\.(\w+)$")).Success)
                return new SqlErrorException(515, "Cannot insert the value NULL into column '" + m.Groups[2].Value + "', table '" + Database + ".dbo." + m.Groups[1].Value + "'; column does not allow nulls. INSERT fails.");
            if ((m = Regex.Match(msg, "^(?:table|view) \"?([^\"]+)\"? already exists$")).Success) return new SqlErrorException(2714, "There is already an object named '" + m.Groups[1].Value + "' in the database.");
            if ((m = Regex.Match(msg, "^index \"?([^\"]+)\"? already exists$")).Success) return new SqlErrorException(1913, "The operation failed because an index or statistics with name '" + m.Groups[1].Value + "' already exists.");
            if ((m = Regex.Match(msg, "^near \"(.*)\": syntax error$")).Success) return new SqlErrorException(102, "Incorrect syntax near '" + m.Groups[1].Value + "'.");
            // A lock wait ends here once the busy timeout set when the database is opened runs
            // out. SQL Server, with its default lock timeout of -1, keeps waiting and raises 1222
            // only after SET LOCK_TIMEOUT has set a limit.
            if (msg.Contains("database is locked")) return new SqlErrorException(1222, "Lock request time out period exceeded.");
            if (msg.StartsWith("Conversion failed when converting date")) return new SqlErrorException(241, msg);
            if (msg.StartsWith("Conversion failed")) return new SqlErrorException(245, msg);
            return new SqlErrorException(50000, msg);
        }

        #region result column types
        private static readonly HashSet<string> NotColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "CASE", "WHEN", "THEN", "ELSE", "END", "NULL", "AND", "OR", "NOT", "IS", "IN", "LIKE", "AS", "DISTINCT", "SELECT", "FROM", "WHERE", "OVER", "PARTITION", "BY", "ORDER", "ASC", "DESC", "EXISTS", "BETWEEN" };

        /// <summary>The expressions of a SELECT's list, one per result column (null when the list has a *).</summary>
        private static List<List<Tok>> SelectItems(List<Tok> t)
        {
            if (t.Count == 0 || !t[0].Is("SELECT")) return null;
            int start = 1;
            if (start < t.Count && (t[start].Is("DISTINCT") || t[start].Is("ALL"))) start++;
            var items = SplitTop(t, start, TSql.FindTop(t, start, t.Count, "FROM"));
            return items.Any(i => i.Any(x => x.IsOp("*") && i.Count <= 3)) ? null : items;
        }

        /// <summary>The declared type of the first table column that an expression reads (SUM(Price) → MONEY).</summary>
        private string ExpressionType(List<Tok> item)
        {
            if (item.Count > 3 && item[0].Is("tds_convert") && item[2].T == TT.Str) return item[2].V; // CONVERT(bit, ...) AS x
            if (item.Count > 2 && item[0].Is("COUNT")) return "INT";
            if (item[0].T == TT.Var && (item.Count == 1 || item[1].Is("AS")) && m_varTypes.TryGetValue(item[0].V, out string varType)) return varType; // SELECT @x AS y
            for (int i = 0; i < item.Count; i++)
            {
                Tok k = item[i];
                if (!k.IsName || NotColumns.Contains(k.V) || (i + 1 < item.Count && (item[i + 1].IsOp("(") || item[i + 1].IsOp(".")))) continue;
                if (i > 0 && item[i - 1].Is("AS")) continue;
                if (ColumnTypes.TryGetValue(k.V, out string decl)) return decl;
            }
            return null;
        }

        private ColumnInfo[] ResolveColumns(Result r, List<List<Tok>> items)
        {
            if (items != null && items.Count != r.columns.Length) items = null;
            var cols = new ColumnInfo[r.columns.Length];
            for (int i = 0; i < cols.Length; i++)
            {
                var values = r.rows.Select(row => row[i]);
                ColumnInfo c = null;
                if (r.decl[i] != null) c = TypeInfo.Parse(r.decl[i]);
                if (c != null && !values.All(v => TypeInfo.Fits(c, v))) c = null;
                if (c == null && items != null && ExpressionType(items[i]) is string exprType) c = Hint(exprType, values);
                bool constant = items != null && items[i].TakeWhile(x => !x.Is("AS")).All(x => !x.IsName);
                if (c == null && !constant && ColumnTypes.TryGetValue(r.columns[i] ?? "", out string decl)) c = Hint(decl, values);
                if (c == null) c = Infer(values);
                string name = r.columns[i] ?? "";
                c.Name = r.origin[i] == null && !Regex.IsMatch(name, @"^[\w#@$]+$") ? "" : name;
                if (r.origin[i] == null) c.Identity = false;
                cols[i] = c;
            }
            return cols;
        }

        private static ColumnInfo Hint(string decl, IEnumerable<object> values)
        {
            var c = TypeInfo.Parse(decl);
            return values.All(v => TypeInfo.Fits(c, v, true)) ? c : null;
        }

        /// <summary>
        /// Column types are guessed from the values actually returned. So the same query can report
        /// INT for some rows and BIGINT, FLOAT or NVARCHAR(max) for others, and an empty result
        /// reports INT. SQL Server derives a result's column types from the query and the schema
        /// alone.
        /// </summary>
        private static ColumnInfo Infer(IEnumerable<object> values)
        {
            var list = values.Where(v => !Functions.IsNull(v)).ToList();
            if (list.Count == 0 || list.All(v => v is long))
                return new ColumnInfo { Kind = Kind.Int, Size = list.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue) ? 4 : 8 };
            if (list.All(v => v is long || v is double)) return new ColumnInfo { Kind = Kind.Float, Size = 8 };
            if (list.All(v => Functions.IsDateText(v))) return new ColumnInfo { Kind = Kind.DateTime, Size = 8 };
            if (list.All(v => v is byte[])) return new ColumnInfo { Kind = Kind.VarBinary, Size = -1 };
            return new ColumnInfo { Kind = Kind.NVarChar, Size = list.All(v => Values.ToText(v).Length <= 4000) ? 4000 : -1 };
        }

        /// <summary>Declared types by column name over all tables (for columns of expressions such as MAX(x) AS x).</summary>
        private Dictionary<string, string> ColumnTypes
        {
            get
            {
                CheckSchema();
                if (m_columnTypes != null) return m_columnTypes;
                var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var row in Query("SELECT p.name, p.type FROM main.sqlite_master m JOIN pragma_table_info(m.name, 'main') p WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%'").rows)
                {
                    string name = (string)row[0], type = Values.ToText(row[1]);
                    // A column name used by several tables with different declared types keeps the
                    // first type found. An expression over the other table's column can then
                    // report a type SQL Server would not.
                    if (!map.ContainsKey(name)) map[name] = type.Replace("IDENTITY", "").Trim();
                }
                return m_columnTypes = map;
            }
        }
        #endregion

        #region identity
        private string IdentityColumn(string table)
        {
            CheckSchema();
            if (m_identity.TryGetValue(table, out string known)) return known;
            return m_identity[table] = FindIdentityColumn(table);
        }

        private string FindIdentityColumn(string table)
        {
            foreach (var row in Query("SELECT name, type FROM pragma_table_info('" + table.Replace("'", "''") + "')").rows)
                if (Values.ToText(row[1]).IndexOf("IDENTITY", StringComparison.OrdinalIgnoreCase) >= 0) return (string)row[0];
            return null;
        }

        private void TrackIdentity(List<Tok> t)
        {
            int i = 1;
            if (i < t.Count && t[i].Is("INTO")) i++;
            if (i >= t.Count || RowCount == 0) return;
            var rewritten = TSql.Rewrite(t.Skip(i).TakeWhile(x => x.IsName || x.IsOp(".")).ToList());
            if (rewritten.Count == 0 || !rewritten[0].IsName) return;
            string table = rewritten[0].V;
            string col = IdentityColumn(table);
            if (col == null) return;
            var r = Query("SELECT \"" + col.Replace("\"", "\"\"") + "\" FROM \"" + table.Replace("\"", "\"\"") + "\" WHERE rowid = last_insert_rowid()");
            if (r.rows.Count > 0) LastIdentity = r.rows[0][0];
        }

        #endregion
    }
}
