// Stands in for SQL Server (the till's local database): CREATE DATABASE, CREATE/ALTER TABLE and
// CREATE INDEX in SQLite's forms. Column types keep their T-SQL names (so results get the right types);
// IDENTITY columns are filled by a trigger; primary keys are unique indexes listed in __tds_pk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    public partial class Session
    {
        private static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private void Create(List<Tok> t)
        {
            int i = 1;
            if (t[i].Is("DATABASE"))
            {
                string db = t[2].V;
                if (db.Equals("master", StringComparison.OrdinalIgnoreCase) || File.Exists(FileOf(db)))
                    throw new SqlErrorException(1801, "Database '" + db + "' already exists. Choose a different database name.");
                using (var c = new SqliteConnection("Data Source=" + FileOf(db) + ";Pooling=False")) { c.Open(); c.CreateCommand().ExecuteNonQuery(); }
                using (var c = new SqliteConnection("Data Source=" + FileOf(db) + ";Pooling=False")) { c.Open(); var cmd = c.CreateCommand(); cmd.CommandText = "PRAGMA user_version = 1"; cmd.ExecuteNonQuery(); }
                return;
            }
            if (t[i].Is("TABLE")) { CreateTable(t); return; }
            bool unique = false;
            for (; i < t.Count && !t[i].Is("INDEX"); i++) if (t[i].Is("UNIQUE")) unique = true;
            if (i < t.Count && t[i].Is("INDEX"))
            {
                var rw = TSql.Rewrite(t.Skip(i + 1).ToList());
                string name = rw[0].V, table = rw[2].V;
                int open = 3, close = TSql.Close(rw, open);
                // Only the first parenthesised column list is kept, so INCLUDE, a filter WHERE and
                // WITH options are dropped.
                Exec("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + Q(name) + " ON " + Q(table) + " (" + IndexColumns(rw.GetRange(open + 1, close - open - 1)) + ")");
                return;
            }
            throw new SqlErrorException(102, "Incorrect syntax near '" + t[1].V + "'.");
        }

        private static string IndexColumns(List<Tok> cols)
        {
            return string.Join(", ", TSqlSplit(cols).Select(c => Q(c[0].V) + (c.Count > 1 && c[1].Is("DESC") ? " DESC" : "")));
        }

        private static List<List<Tok>> TSqlSplit(List<Tok> t) => SplitTop(t, 0, t.Count);

        private void CreateTable(List<Tok> t)
        {
            var rw = TSql.Rewrite(t.Skip(2).ToList());
            string table = rw[0].V;
            bool temp = table.StartsWith("@");
            int close = TSql.Close(rw, 1);
            var defs = new List<string>();
            var identity = new List<string>();
            var keys = new List<(string name, string cols, bool pk)>();
            foreach (var item in SplitTop(rw, 2, close))
            {
                if (item[0].Is("CONSTRAINT") || item[0].Is("PRIMARY") || item[0].Is("UNIQUE") || item[0].Is("FOREIGN") || item[0].Is("CHECK") || item[0].Is("INDEX"))
                {
                    string cname = item[0].Is("CONSTRAINT") ? item[1].V : null;
                    int k = item.FindIndex(x => x.Is("PRIMARY") || x.Is("UNIQUE"));
                    // Table-level FOREIGN KEY and CHECK constraints are dropped here without being
                    // enforced, unlike in SQL Server.
                    if (k < 0) continue;
                    int open = item.FindIndex(k, x => x.IsOp("("));
                    bool pk = item[k].Is("PRIMARY");
                    keys.Add((cname ?? (pk ? "PK__" + table : "UQ__" + table + "_" + keys.Count), IndexColumns(item.GetRange(open + 1, TSql.Close(item, open) - open - 1)), pk));
                    continue;
                }
                var col = ColumnDef(item);
                defs.Add(col.sql);
                if (col.identity) identity.Add(col.name);
                if (col.pk) keys.Add(("PK__" + table, Q(col.name), true));
            }
            Exec("CREATE " + (temp ? "TEMP " : "") + "TABLE " + Q(table) + " (" + string.Join(", ", defs) + ")");
            foreach (string col in identity) Exec(IdentityTrigger(table, col));
            DateTrigger(table);
            foreach (var key in keys) AddKey(table, key.name, key.cols, key.pk);
        }

        private static string IdentityTrigger(string table, string col)
        {
            // Each new value is the column's current MAX plus one, so seed and increment (skipped
            // in ColumnDef) have no effect and a deleted top value is handed out again, which SQL
            // Server's IDENTITY does not do.
            return "CREATE TRIGGER " + Q("__tds_identity_" + table) + " AFTER INSERT ON " + Q(table) + " FOR EACH ROW WHEN NEW." + Q(col) + " IS NULL BEGIN UPDATE " + Q(table) +
                " SET " + Q(col) + " = (SELECT IFNULL(MAX(" + Q(col) + "), 0) + 1 FROM " + Q(table) + ") WHERE rowid = NEW.rowid; END";
        }

        /// <summary>
        /// Date columns keep one text form (yyyy-MM-dd HH:mm:ss.fff), as SQL Server keeps one binary form, so they compare
        /// and sort alike; hierarchyid columns keep the form that sorts as hierarchyid does.
        /// </summary>
        private void DateTrigger(string table)
        {
            var cols = Query("SELECT name, upper(type) = 'HIERARCHYID' FROM pragma_table_info('" + table.Replace("'", "''") + "') WHERE upper(type) IN ('DATETIME', 'SMALLDATETIME', 'DATETIME2', 'DATE', 'HIERARCHYID')").rows
                .Select(r => (name: Q((string)r[0]), hid: (long)r[1] == 1)).ToList();
            foreach (string when in new[] { "insert", "update" })
            {
                string name = Q("__tds_dates_" + when + "_" + table);
                Exec("DROP TRIGGER IF EXISTS " + name);
                if (cols.Count == 0) continue;
                Exec("CREATE TRIGGER " + name + " AFTER " + (when == "insert" ? "INSERT" : "UPDATE OF " + string.Join(", ", cols.Select(c => c.name))) + " ON " + Q(table) + " FOR EACH ROW BEGIN UPDATE " + Q(table) + " SET "
                    + string.Join(", ", cols.Select(c => c.name + " = " + (c.hid ? "tds_hid_encode(" : "tds_normdate(") + c.name + ")")) + " WHERE rowid = NEW.rowid; END");
            }
        }

        private void AddKey(string table, string name, string cols, bool pk)
        {
            if (pk && Query("SELECT COUNT(*) FROM main.__tds_pk WHERE tbl = '" + table.Replace("'", "''") + "'").rows[0][0] is long n && n > 0)
                throw new SqlErrorException(1779, "Table '" + table + "' already has a primary key defined on it.");
            // A key is only a unique index, so a PRIMARY KEY column still takes NULL and a unique
            // key takes many NULLs, where SQL Server refuses NULL in a primary key and allows one
            // NULL per unique key.
            try { Exec("CREATE UNIQUE INDEX " + Q(name) + " ON " + Q(table) + " (" + cols + ")"); }
            catch (SqlErrorException ex) when (ex.Number == 2601)
            {
                throw new SqlErrorException(1505, "The CREATE UNIQUE INDEX statement terminated because a duplicate key was found for the object name 'dbo." + table + "' and the index name '" + name + "'.");
            }
            if (pk) Exec("INSERT INTO main.__tds_pk (name, tbl) VALUES ('" + name.Replace("'", "''") + "', '" + table.Replace("'", "''") + "')");
        }

        /// <summary>A T-SQL column definition (already rewritten tokens) in SQLite's form.</summary>
        private (string sql, string name, bool identity, bool pk) ColumnDef(List<Tok> item)
        {
            string name = item[0].V;
            int i = 1;
            string type = item[i++].V.ToUpperInvariant();
            if (i < item.Count && item[i].IsOp("("))
            {
                int close = TSql.Close(item, i);
                type += "(" + string.Join(",", item.GetRange(i + 1, close - i - 1).Where(x => !x.IsOp(",")).Select(x => x.Is("MAX") ? "-1" : x.V)) + ")";
                i = close + 1;
            }
            bool identity = false, notNull = false, pk = false, unique = false;
            string def = null, collate = type.Contains("CHAR") || type.Contains("TEXT") || type == "SYSNAME" ? "NOCASE" : null;
            while (i < item.Count)
            {
                Tok k = item[i];
                if (k.Is("IDENTITY")) { identity = true; i++; if (i < item.Count && item[i].IsOp("(")) i = TSql.Close(item, i) + 1; }
                else if (k.Is("NOT") && i + 1 < item.Count && item[i + 1].Is("NULL")) { notNull = true; i += 2; }
                else if (k.Is("PRIMARY")) { pk = true; i += 2; }
                else if (k.Is("UNIQUE")) { unique = true; i++; }
                else if (k.Is("CONSTRAINT")) i += 2;
                else if (k.Is("COLLATE")) { collate = item[i + 1].V.ToUpperInvariant().Contains("_CS") || item[i + 1].V.ToUpperInvariant().EndsWith("_BIN") ? null : "NOCASE"; i += 2; }
                else if (k.Is("DEFAULT"))
                {
                    int s = ++i;
                    if (item[i].IsOp("(")) i = TSql.Close(item, i) + 1;
                    else if ((item[i].IsOp("-") || item[i].IsOp("+")) && i + 1 < item.Count) i += 2;
                    else if (i + 1 < item.Count && item[i + 1].IsOp("(")) i = TSql.Close(item, i + 1) + 1;
                    else i++;
                    def = TSql.Join(item.GetRange(s, i - s));
                }
                else if ((k.Is("CHECK") || k.Is("REFERENCES")) && i + 1 < item.Count)
                {
                    // Column CHECK and REFERENCES clauses are skipped, so neither is enforced,
                    // while SQL Server enforces both.
                    i++;
                    while (i < item.Count && !item[i].IsOp("(")) i++;
                    if (i < item.Count) i = TSql.Close(item, i) + 1;
                }
                else i++; // NULL, CLUSTERED, NONCLUSTERED, ROWGUIDCOL, SPARSE, ASC, DESC
            }
            string sql = Q(name) + " " + type + (identity ? " IDENTITY" : "") + (unique ? " UNIQUE" : "") + (notNull && !identity ? " NOT NULL" : "")
                + (def != null ? " DEFAULT (" + def + ")" : "") + (collate != null ? " COLLATE " + collate : "");
            return (sql, name, identity, pk);
        }

        private void Alter(List<Tok> t)
        {
            if (!t[1].Is("TABLE")) throw new SqlErrorException(102, "Incorrect syntax near '" + t[1].V + "'.");
            var rw = TSql.Rewrite(t.Skip(2).ToList());
            string table = rw[0].V;
            if (Query("SELECT 1 FROM sqlite_master WHERE type = 'table' AND name = '" + table.Replace("'", "''") + "' COLLATE NOCASE").rows.Count == 0)
                throw new SqlErrorException(4902, "Cannot find the object \"" + table + "\" because it does not exist or you do not have permissions.");
            Tok verb = rw[1];
            if (verb.Is("ADD") && (rw[2].Is("CONSTRAINT") || rw[2].Is("PRIMARY") || rw[2].Is("UNIQUE")))
            {
                string name = rw[2].Is("CONSTRAINT") ? rw[3].V : null;
                int k = rw.FindIndex(x => x.Is("PRIMARY") || x.Is("UNIQUE"));
                // A named FOREIGN KEY, CHECK or DEFAULT constraint, which SQL Server accepts, ends
                // in this syntax error.
                if (k < 0) throw new SqlErrorException(102, "Incorrect syntax near 'CONSTRAINT'.");
                bool pk = rw[k].Is("PRIMARY");
                int open = rw.FindIndex(k, x => x.IsOp("("));
                AddKey(table, name ?? (pk ? "PK__" + table : "UQ__" + table), IndexColumns(rw.GetRange(open + 1, TSql.Close(rw, open) - open - 1)), pk);
                return;
            }
            if (verb.Is("ADD"))
            {
                var cols = SplitTop(rw, 2, rw.Count).Select(ColumnDef).ToList();
                Rebuild(table, cols.Select(c => c.sql).ToList());
                foreach (var c in cols.Where(c => c.identity)) Exec(IdentityTrigger(table, c.name));
                DateTrigger(table);
                return;
            }
            if (verb.Is("DROP") && rw[2].Is("COLUMN")) { Exec("ALTER TABLE " + Q(table) + " DROP COLUMN " + Q(rw[3].V)); return; }
            // ALTER COLUMN and other ALTER TABLE forms end here in a syntax error, though SQL
            // Server accepts them; DROP COLUMN also takes only one column.
            throw new SqlErrorException(102, "Incorrect syntax near '" + verb.V + "'.");
        }

        /// <summary>Makes the table anew with added column definitions and copies its rows over (SQLite's ADD COLUMN takes no NOT NULL or expression default).</summary>
        private void Rebuild(string table, List<string> added)
        {
            string sql = (string)Query("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = '" + table.Replace("'", "''") + "' COLLATE NOCASE").rows[0][0];
            var toks = TSql.Tokenize(sql);
            int open = toks.FindIndex(x => x.IsOp("("));
            var defs = SplitTop(toks, open + 1, TSql.Close(toks, open)).Select(d => TSql.Join(d)).ToList();
            string copy = string.Join(", ", defs.Select(d => Q(TSql.Tokenize(d)[0].V)));
            defs.AddRange(added);
            var others = Query("SELECT sql FROM sqlite_master WHERE tbl_name = '" + table.Replace("'", "''") + "' COLLATE NOCASE AND type IN ('index', 'trigger') AND sql IS NOT NULL").rows.Select(r => (string)r[0]).ToList();
            Exec("SAVEPOINT tds_rebuild");
            try
            {
                Exec("CREATE TABLE \"__tds_new\" (" + string.Join(", ", defs) + ")");
                Exec("INSERT INTO \"__tds_new\" (" + copy + ") SELECT " + copy + " FROM " + Q(table));
                Exec("DROP TABLE " + Q(table));
                Exec("ALTER TABLE \"__tds_new\" RENAME TO " + Q(table));
                foreach (string o in others) Exec(o);
                Exec("RELEASE tds_rebuild");
            }
            catch
            {
                Exec("ROLLBACK TO tds_rebuild"); Exec("RELEASE tds_rebuild");
                throw;
            }
        }
    }
}
