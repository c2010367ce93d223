// Stands in for SQL Server (the till's local database): one login's session. It keeps each
// database in an SQLite file (<data folder>/<name>.sqlite), runs the statements of a batch with
// their @variables and parameters, keeps transactions, and answers what it can't run with an SQL error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStub
{
    public partial class Session : IDisposable
    {
        private readonly Server m_server;
        private SqliteConnection m_db;
        private Dictionary<string, object> m_vars = new Dictionary<string, object>();
        private readonly Dictionary<string, string> m_varTypes = new Dictionary<string, string>();
        private TdsWriter m_w;
        private byte m_doneToken;
        private long m_tranId;
        private Dictionary<string, string> m_columnTypes;   // column name -> declared type, over all tables
        public string Database = "master";
        public int TranCount;
        public object LastIdentity;
        public long RowCount;
        public readonly int Spid;
        public SqlErrorException LastError;
        public int DateFirst = 7;
        private readonly List<string> m_tableVars = new List<string>();
        private readonly List<string> m_xmlTables = new List<string>();

        private class ReturnException : Exception { }
        private class BreakException : Exception { }
        private class ContinueException : Exception { }

        public Session(Server server, int spid) { m_server = server; Spid = spid; }

        private string FileOf(string db) => Path.Combine(m_server.DataDir, db.ToLowerInvariant() + ".sqlite");

        public bool Use(string db)
        {
            if (!db.Equals("master", StringComparison.OrdinalIgnoreCase) && !File.Exists(FileOf(db))) return false;
            m_db?.Dispose();
            m_db = new SqliteConnection("Data Source=" + FileOf(db) + ";Pooling=False");
            m_db.Open();
            Functions.Register(m_db, this);
            raw.sqlite3_busy_timeout(m_db.Handle, 20000); // below the client's 30 s command timeout: a lock wait ends as error 1222
            Exec("PRAGMA journal_mode=WAL");
            Exec("CREATE TABLE IF NOT EXISTS __tds_pk (name TEXT COLLATE NOCASE, tbl TEXT COLLATE NOCASE)");
            foreach (string view in SystemViews) Exec(view.Replace("$DB", db.Replace("'", "''")));
            Database = db;
            m_schemaVersion = -1;
            return true;
        }

        /// <summary>
        /// Here id holds the object name as text. In SQL Server's sysobjects, syscolumns and
        /// sysindexes, id is an integer object id.
        /// </summary>
        private static readonly string[] SystemViews =
        {
            "CREATE TEMP VIEW sysobjects AS SELECT name COLLATE NOCASE AS name, name COLLATE NOCASE AS id, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS xtype, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type " +
                "FROM main.sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\\_\\_tds%' ESCAPE '\\' " +
                "UNION ALL SELECT name, name, 'PK', 'K' FROM main.__tds_pk",
            "CREATE TEMP VIEW syscolumns AS SELECT p.name COLLATE NOCASE AS name, m.name COLLATE NOCASE AS id, p.cid + 1 AS colid, p.type AS type_name " +
                "FROM main.sqlite_master m JOIN pragma_table_info(m.name, 'main') p WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%'",
            "CREATE TEMP VIEW sysindexes AS SELECT name COLLATE NOCASE AS name, tbl_name COLLATE NOCASE AS id FROM main.sqlite_master WHERE type = 'index' AND name NOT LIKE 'sqlite%'",
            "CREATE TEMP VIEW INFORMATION_SCHEMA_TABLE_CONSTRAINTS AS SELECT '$DB' AS CONSTRAINT_CATALOG, 'dbo' AS CONSTRAINT_SCHEMA, name AS CONSTRAINT_NAME, '$DB' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, " +
                "tbl AS TABLE_NAME, 'PRIMARY KEY' AS CONSTRAINT_TYPE FROM main.__tds_pk",
        };

        /// <summary>sp_reset_connection, as the client's pool asks before it hands a connection out again.</summary>
        public void Reset()
        {
            // Only an open transaction and DATEFIRST are reset here. SQL Server's
            // sp_reset_connection also drops the session's temporary tables and restores its other
            // SET options.
            if (TranCount > 0) { Exec("ROLLBACK"); TranCount = 0; }
            DateFirst = 7;
        }

        public void Dispose()
        {
            try { m_db?.Dispose(); } catch (Exception) { }
        }

        #region batches
        public void ExecuteBatch(string sql, Dictionary<string, object> parameters, TdsWriter w, bool rpc)
        {
            m_w = w;
            m_doneToken = rpc ? TdsWriter.TOKEN_DONEINPROC : TdsWriter.TOKEN_DONE;
            m_vars = new Dictionary<string, object>();
            m_varTypes.Clear();
            m_tryDepth = 0;
            if (parameters != null) foreach (var p in parameters) m_vars[p.Key.ToLowerInvariant()] = p.Value;
            try
            {
                try { Run(TSql.Parse(TSql.Tokenize(sql))); }
                finally
                {
                    foreach (string name in m_tableVars.Concat(m_xmlTables)) Exec("DROP TABLE IF EXISTS temp." + Q(name));
                    m_tableVars.Clear();
                    m_xmlTables.Clear();
                }
            }
            catch (ReturnException) { }
            catch (SqlErrorException ex)
            {
                Server.Log(Spid + " ERROR " + ex.Number + " " + ex.Message);
                w.Error(ex.Number, 16, ex.Message);
            }
            catch (Exception ex) when (!(ex is IOException))
            {
                // what this stand-in can't run is answered as an error, as a server would
                Console.Error.WriteLine(Spid + " cannot run: " + sql + "\n" + ex);
                w.Error(50000, 16, "The SQL Server stand-in cannot run this statement: " + ex.Message);
            }
            // The return status is always 0 here, because RETURN ends the batch without a value.
            // In SQL Server, a procedure's RETURN n sends n.
            if (rpc) { w.ReturnStatus(0); w.Done(TranCount > 0 ? TdsWriter.DONE_INXACT : 0, 0, 0, TdsWriter.TOKEN_DONEPROC); }
            else w.Done(TranCount > 0 ? TdsWriter.DONE_INXACT : 0, 0, 0, TdsWriter.TOKEN_DONE);
        }

        /// <summary>Errors after which SQL Server ends only the statement, not the batch (duplicate key, NULL, check, truncation).</summary>
        private static readonly HashSet<int> StatementErrors = new HashSet<int> { 2601, 2627, 515, 547, 8152, 3902, 3903 };
        private int m_tryDepth;

        private void Run(List<Stmt> list)
        {
            foreach (var s in list)
            {
                try { Run(s); }
                catch (SqlErrorException ex) when (m_tryDepth == 0 && StatementErrors.Contains(ex.Number))
                {
                    Server.Log(Spid + " ERROR " + ex.Number + " " + ex.Message);
                    m_w.Error(ex.Number, 16, ex.Message);
                    m_w.Done(TdsWriter.DONE_MORE | (TranCount > 0 ? TdsWriter.DONE_INXACT : 0), 0, 0, m_doneToken);
                }
            }
        }

        private void Run(Stmt s)
        {
            switch (s.Kind)
            {
                case "BLOCK": Run(s.Body); break;
                // Every SqlErrorException raised in the body goes to the CATCH part here. SQL
                // Server does not catch, at the same level, compile errors or name-resolution
                // errors such as 208 for a missing table; those end the batch instead.
                case "TRY":
                    m_tryDepth++;
                    try { Run(s.Body); }
                    catch (SqlErrorException ex)
                    {
                        m_tryDepth--;
                        LastError = ex;
                        if (s.Else != null) Run(s.Else);
                        break;
                    }
                    catch { m_tryDepth--; throw; }
                    m_tryDepth--;
                    break;
                case "IF":
                    if (Condition(s.Toks)) Run(s.Body);
                    else if (s.Else != null) Run(s.Else);
                    break;
                case "WHILE":
                    try
                    {
                        while (Condition(s.Toks))
                        {
                            try { Run(s.Body); }
                            catch (ContinueException) { }
                        }
                    }
                    catch (BreakException) { }
                    break;
                default:
                    Server.Log(Spid + "   stmt " + TSql.Join(s.Toks));
                    ExecSimple(s.Toks);
                    break;
            }
        }

        /// <summary>TSql.Rewrite, with the batch's table variables named as their temporary tables.</summary>
        private List<Tok> Rw(List<Tok> t)
        {
            var r = TSql.Rewrite(t);
            XmlNodes(r);
            if (m_tableVars.Count > 0)
                for (int i = 0; i < r.Count; i++)
                    if (r[i].T == TT.Var && m_tableVars.Contains(r[i].V)) r[i] = new Tok(TT.Name, r[i].V);
            return r;
        }

        /// <summary>@x.nodes('/a/b') alias(col): the nodes become the rows of a temporary table (col = each node's XML).</summary>
        private void XmlNodes(List<Tok> r)
        {
            for (int i = 0; i + 6 < r.Count; i++)
            {
                if (!(r[i].T == TT.Var && r[i + 1].IsOp(".") && r[i + 2].Is("nodes") && r[i + 3].IsOp("(") && r[i + 4].T == TT.Str && r[i + 5].IsOp(")"))) continue;
                int a = i + 6;
                if (r[a].Is("AS")) a++;
                string alias = r[a].V, col = r[a + 2].V;
                string table = "__xml_" + alias;
                Exec("DROP TABLE IF EXISTS temp." + Q(table));
                Exec("CREATE TEMP TABLE " + Q(table) + " (" + Q(col) + " TEXT)");
                m_xmlTables.Add(table);
                if (m_vars.TryGetValue(r[i].V, out object xml) && !Functions.IsNull(xml))
                {
                    var doc = System.Xml.Linq.XDocument.Parse(Values.ToText(xml));
                    foreach (var node in System.Xml.XPath.Extensions.XPathSelectElements(doc, r[i + 4].V))
                        Exec("INSERT INTO " + Q(table) + " VALUES ('" + node.ToString().Replace("'", "''") + "')");
                }
                int end = r[a + 1].IsOp("(") ? TSql.Close(r, a + 1) : a;
                r.RemoveRange(i, end - i + 1);
                r.InsertRange(i, new[] { new Tok(TT.Name, table), new Tok(TT.Word, "AS"), new Tok(TT.Name, alias) });
            }
        }

        private bool Condition(List<Tok> cond)
        {
            var t = new List<Tok> { new Tok(TT.Raw, "SELECT CASE WHEN (") };
            t.AddRange(Rw(cond));
            t.Add(new Tok(TT.Raw, ") THEN 1 ELSE 0 END"));
            return Values.ToLong(Query(TSql.Join(t)).rows.FirstOrDefault()?[0] ?? 0L) == 1;
        }

        private object Eval(List<Tok> expr)
        {
            var t = new List<Tok> { new Tok(TT.Word, "SELECT") };
            t.AddRange(Rw(expr));
            return Query(TSql.Join(t)).rows.FirstOrDefault()?[0] ?? DBNull.Value;
        }

        private void Done(int status, int curCmd, long count) => m_w.Done(TdsWriter.DONE_MORE | status | (TranCount > 0 ? TdsWriter.DONE_INXACT : 0), curCmd, count, m_doneToken);
        #endregion

        #region simple statements
        private void ExecSimple(List<Tok> t)
        {
            string first = t[0].V.ToUpperInvariant();
            switch (first)
            {
                case "DECLARE": Declare(t); return;
                case "SET": Set(t); return;
                case "BEGIN": BeginTransaction(m_w); return;
                case "COMMIT": CommitTransaction(m_w); return;
                case "ROLLBACK": RollbackTransaction(m_w); return;
                case "RETURN": throw new ReturnException();
                case "BREAK": throw new BreakException();
                case "CONTINUE": throw new ContinueException();
                // Only WAITFOR DELAY waits here. WAITFOR TIME, which in SQL Server waits until the
                // given clock time, returns at once.
                case "WAITFOR":
                    if (t.Count > 2 && t[1].Is("DELAY")) System.Threading.Thread.Sleep(TimeSpan.Parse(Values.ToText(Eval(t.Skip(2).ToList())), Values.Inv));
                    return;
                case "USE":
                    {
                        string old = Database, db = t[1].V;
                        if (TranCount > 0 || !Use(db)) throw new SqlErrorException(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
                        m_w.EnvChange(1, Database, old);
                        return;
                    }
                case "CREATE": Create(t); return;
                case "ALTER": Alter(t); return;
                case "SELECT":
                    if (IsAssignSelect(t)) { AssignSelect(t); return; }
                    break;
                case "THROW": // without arguments, in a CATCH block: the error that it caught goes on to the caller
                    if (t.Count == 1 && LastError != null) throw LastError;
                    break;
                // Only the message argument is used here; severity, state and format arguments are
                // dropped. The error always has number 50000 and, outside TRY, ends the batch. In
                // SQL Server, a severity of 10 or less only sends a message, and severities 11 to
                // 18 do not stop the batch.
                case "RAISERROR":
                    {
                        var args = t.Skip(1).SkipWhile(x => x.IsOp("(")).TakeWhile(x => !x.IsOp(",")).ToList();
                        throw new SqlErrorException(50000, Values.ToText(Eval(args)));
                    }
            }
            var sqlToks = Rw(t);
            bool dml = first == "INSERT" || first == "UPDATE" || first == "DELETE" || first == "MERGE" || first == "WITH";
            RunStatement(sqlToks, dml);
            if (first == "INSERT") TrackIdentity(t);
        }

        /// <summary>Runs one rewritten statement and sends its rows or its row count.</summary>
        private void RunStatement(List<Tok> toks, bool dml)
        {
            var r = Query(TSql.Join(toks));
            if (r.columns.Length > 0)
            {
                var cols = ResolveColumns(r, SelectItems(toks));
                m_w.ColMetadata(cols);
                foreach (var row in r.rows) m_w.Row(cols, row);
                RowCount = r.rows.Count;
                Done(TdsWriter.DONE_COUNT, 0xC1, r.rows.Count);
            }
            else
            {
                RowCount = dml ? r.changes : 0;
                if (dml) Done(TdsWriter.DONE_COUNT, 0xC3, r.changes);
            }
        }

        private void Declare(List<Tok> t)
        {
            foreach (var part in SplitTop(t, 1, t.Count))
            {
                string name = part[0].V;
                int eq = part.FindIndex(x => x.IsOp("="));
                var typeToks = part.Skip(1).Take((eq < 0 ? part.Count : eq) - 1).Where(x => !x.Is("AS")).ToList();
                if (typeToks.Count > 0 && typeToks[0].Is("TABLE"))
                {
                    // a table variable lives as a temporary table "@name" until the batch ends
                    Exec("DROP TABLE IF EXISTS temp." + Q(name));
                    // The temporary table takes part in SQLite transactions, so a ROLLBACK undoes
                    // rows written to it. SQL Server leaves a table variable's rows in place when
                    // a transaction rolls back.
                    CreateTable(new List<Tok> { new Tok(TT.Word, "CREATE"), new Tok(TT.Word, "TABLE"), new Tok(TT.Name, name) }.Concat(part.Skip(2)).ToList());
                    m_tableVars.Add(name);
                    continue;
                }
                string type = TSql.Join(typeToks).Replace(" ", "");
                m_varTypes[name] = type;
                m_vars[name] = eq < 0 ? DBNull.Value : Typed(name, Eval(part.Skip(eq + 1).ToList()));
            }
        }

        private object Typed(string name, object v)
        {
            if (Functions.IsNull(v) || !m_varTypes.TryGetValue(name, out string type)) return v ?? DBNull.Value;
            try { return Functions.Convert(type, v, 0) ?? DBNull.Value; }
            catch (Exception ex) { throw new SqlErrorException(245, ex.Message); }
        }

        /// <summary>
        /// NOCOUNT and IDENTITY_INSERT are accepted and ignored. Row counts are sent whatever
        /// NOCOUNT says, and IDENTITY_INSERT changes nothing here.
        /// </summary>
        private static readonly HashSet<string> Options = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOCOUNT", "IDENTITY_INSERT"
        };

        private void Set(List<Tok> t)
        {
            if (t.Count > 1 && t[1].T == TT.Var)
            {
                string name = t[1].V;
                if (!m_vars.ContainsKey(name)) throw new SqlErrorException(137, "Must declare the scalar variable \"" + name + "\".");
                var expr = t.Skip(3).ToList();
                if (t[2].V.Length == 2 && t[2].V[1] == '=')
                {
                    expr.Insert(0, new Tok(TT.Op, "(")); expr.Add(new Tok(TT.Op, ")"));
                    expr.InsertRange(0, new[] { t[1], new Tok(TT.Op, t[2].V.Substring(0, 1)) });
                }
                m_vars[name] = Typed(name, Eval(expr));
                return;
            }
            if (t.Count > 2 && t[1].Is("DATEFIRST")) { DateFirst = (int)Values.ToLong(Eval(t.Skip(2).ToList())); return; }
            if (t.Count > 1 && Options.Contains(t[1].V)) return;
            // Any other SET option, such as ANSI_NULLS or QUOTED_IDENTIFIER, fails here with error
            // 195, though SQL Server accepts them.
            throw new SqlErrorException(195, "'" + (t.Count > 1 ? t[1].V : "") + "' is not a recognized SET option.");
        }

        private static bool IsAssignSelect(List<Tok> t)
        {
            int i = 1;
            if (i < t.Count && t[i].Is("TOP")) i += t[i + 1].IsOp("(") ? TSql.Close(t, i + 1) - i + 1 : 2;
            return i + 1 < t.Count && t[i].T == TT.Var && (t[i + 1].IsOp("=") || t[i + 1].IsOp("+="));
        }

        /// <summary>SELECT @a = x, @b = y FROM ...: the variables take the values of the last row.</summary>
        private void AssignSelect(List<Tok> t)
        {
            int from = TSql.FindTop(t, 1, t.Count, "FROM");
            var head = new List<Tok> { t[0] };
            int i = 1;
            if (t[i].Is("TOP")) { int end = t[i + 1].IsOp("(") ? TSql.Close(t, i + 1) : i + 1; head.AddRange(t.GetRange(i, end - i + 1)); i = end + 1; }
            var names = new List<string>();
            var items = SplitTop(t, i, from);
            for (int k = 0; k < items.Count; k++)
            {
                var item = items[k];
                names.Add(item[0].V);
                if (k > 0) head.Add(new Tok(TT.Op, ","));
                if (item[1].IsOp("+=")) { head.Add(new Tok(TT.Word, "tds_add")); head.Add(new Tok(TT.Op, "(")); head.Add(item[0]); head.Add(new Tok(TT.Op, ",")); head.AddRange(item.Skip(2)); head.Add(new Tok(TT.Op, ")")); }
                else head.AddRange(item.Skip(2));
            }
            head.AddRange(t.Skip(from));
            var r = Query(TSql.Join(Rw(head)));
            if (r.rows.Count > 0)
                for (int k = 0; k < names.Count; k++) m_vars[names[k]] = Typed(names[k], r.rows[r.rows.Count - 1][k]);
            RowCount = r.rows.Count;
        }

        private static List<List<Tok>> SplitTop(List<Tok> t, int from, int to)
        {
            var parts = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i].IsOp("(")) depth++;
                if (t[i].IsOp(")")) depth--;
                if (depth == 0 && t[i].IsOp(",")) { parts.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(t[i]);
            }
            if (cur.Count > 0) parts.Add(cur);
            return parts;
        }
        #endregion

        #region transactions
        private void TranEnv(byte type, long id)
        {
            byte[] d = BitConverter.GetBytes(id);
            if (type == 8) m_w.EnvChangeBytes(8, d, new byte[0]);
            else m_w.EnvChangeBytes(type, new byte[0], d);
        }

        public void BeginTransaction(TdsWriter w)
        {
            m_w = w;
            if (TranCount == 0)
            {
                // BEGIN IMMEDIATE takes SQLite's write lock on the whole database at once. A
                // second session's transaction or write then waits for it, even on other tables
                // and rows, while SQL Server locks only what each statement touches.
                Exec("BEGIN IMMEDIATE");
                m_tranId++;
                TranEnv(8, (long)Spid << 32 | m_tranId);
            }
            TranCount++;
        }

        public void CommitTransaction(TdsWriter w)
        {
            m_w = w;
            if (TranCount == 0) { w.Error(3902, 16, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION."); return; }
            if (--TranCount == 0)
            {
                Exec("COMMIT");
                TranEnv(9, (long)Spid << 32 | m_tranId);
            }
        }

        public void RollbackTransaction(TdsWriter w)
        {
            m_w = w;
            if (TranCount == 0) { w.Error(3903, 16, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION."); return; }
            TranCount = 0;
            Exec("ROLLBACK");
            TranEnv(10, (long)Spid << 32 | m_tranId);
        }
        #endregion
    }
}
