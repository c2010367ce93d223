// Stands in for SQL Server (the till's local database): reads T-SQL into tokens, splits a batch
// into statements (IF/ELSE/BEGIN..END blocks included) and rewrites the T-SQL forms that the till
// sends into SQLite's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStub
{
    /// <summary>
    /// Reads T-SQL by token patterns, not by a grammar, so only the forms handled below are
    /// translated; any other syntax passes through unchanged for SQLite to accept or reject, where
    /// SQL Server would parse the whole language.
    /// </summary>
    public enum TT { Word, Name, Str, Num, Var, Op, Raw }

    public class Tok
    {
        public TT T; public string V;
        public Tok(TT t, string v) { T = t; V = v; }
        public bool Is(string word) => T == TT.Word && string.Equals(V, word, StringComparison.OrdinalIgnoreCase);
        public bool IsOp(string op) => T == TT.Op && V == op;
        public bool IsName => T == TT.Word || T == TT.Name;
        public override string ToString()
        {
            switch (T)
            {
                case TT.Name: return "\"" + V.Replace("\"", "\"\"") + "\"";
                case TT.Str: return "'" + V.Replace("'", "''") + "'";
                default: return V;
            }
        }
    }

    /// <summary>A statement of a batch: plain, IF (with THEN/ELSE parts), WHILE or a BEGIN..END block.</summary>
    public class Stmt
    {
        public List<Tok> Toks;          // plain statement, or the condition of IF/WHILE
        public string Kind = "";        // "", "IF", "WHILE", "BLOCK"
        public List<Stmt> Body = new List<Stmt>();
        public Stmt Else;
    }

    public class SqlErrorException : Exception
    {
        public int Number;
        public SqlErrorException(int number, string message) : base(message) { Number = number; }
    }

    public static class TSql
    {
        public static List<Tok> Tokenize(string sql)
        {
            var list = new List<Tok>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && sql[i + 1] == '-') { while (i < n && sql[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? n : end + 2; continue;
                }
                if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    var sb = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (sql[i] == close)
                        {
                            if (i + 1 < n && sql[i + 1] == close) { sb.Append(close); i += 2; continue; }
                            break;
                        }
                        sb.Append(sql[i++]);
                    }
                    if (i >= n) throw new SqlErrorException(105, "Unclosed quotation mark after the character string '" + sb + "'.");
                    i++;
                    list.Add(new Tok(c == '\'' ? TT.Str : TT.Name, sb.ToString()));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    int s = i;
                    if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                    {
                        i += 2; while (i < n && Uri.IsHexDigit(sql[i])) i++;
                        list.Add(new Tok(TT.Raw, "X'" + sql.Substring(s + 2, i - s - 2) + "'")); continue;
                    }
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n && (char.IsDigit(sql[i + 1]) || sql[i + 1] == '-' || sql[i + 1] == '+'))
                    { i += 2; while (i < n && char.IsDigit(sql[i])) i++; }
                    list.Add(new Tok(TT.Num, sql.Substring(s, i - s))); continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    int s = i; i++;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    string w = sql.Substring(s, i - s);
                    list.Add(new Tok(c == '@' ? TT.Var : c == '#' ? TT.Name : TT.Word, c == '@' ? w.ToLowerInvariant() : w));
                    continue;
                }
                // The $ is skipped, so $1.50 reads as the plain number 1.50, while SQL Server
                // gives such a literal the money type.
                if (c == '$' && i + 1 < n && char.IsDigit(sql[i + 1])) { i++; continue; } // money literal $1.50
                string[] ops = { "<>", "!=", ">=", "<=", "!<", "!>", "+=", "-=", "*=", "/=", "::", "||" };
                string op = ops.FirstOrDefault(o => string.CompareOrdinal(sql, i, o, 0, 2) == 0);
                if (op != null) { list.Add(new Tok(TT.Op, op)); i += 2; continue; }
                list.Add(new Tok(TT.Op, c.ToString())); i++;
            }
            return list;
        }

        public static string Join(IEnumerable<Tok> toks) => string.Join(" ", toks.Select(t => t.ToString()));

        #region splitting
        private static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "IF", "ELSE", "BEGIN", "END", "WHILE", "CREATE", "ALTER", "DROP",
            "EXEC", "EXECUTE", "PRINT", "COMMIT", "ROLLBACK", "SAVE", "RETURN", "USE", "WITH", "MERGE", "BREAK", "CONTINUE", "RAISERROR", "THROW", "WAITFOR", "TRUNCATE"
        };

        public static List<Stmt> Parse(List<Tok> toks)
        {
            int i = 0;
            var list = new List<Stmt>();
            while (i < toks.Count)
            {
                var s = ParseOne(toks, ref i);
                if (s != null) list.Add(s);
            }
            return list;
        }

        private static Stmt ParseOne(List<Tok> toks, ref int i)
        {
            while (i < toks.Count && toks[i].IsOp(";")) i++;
            if (i >= toks.Count) return null;
            Tok t = toks[i];
            bool tryBlock = t.Is("BEGIN") && i + 1 < toks.Count && toks[i + 1].Is("TRY");
            if (t.Is("BEGIN") && !(i + 1 < toks.Count && (toks[i + 1].Is("TRAN") || toks[i + 1].Is("TRANSACTION") || toks[i + 1].Is("CATCH"))))
            {
                i += tryBlock ? 2 : 1;
                var block = new Stmt { Kind = tryBlock ? "TRY" : "BLOCK", Body = ParseBlock(toks, ref i) };
                if (tryBlock)
                {
                    while (i < toks.Count && toks[i].IsOp(";")) i++;
                    if (i + 1 < toks.Count && toks[i].Is("BEGIN") && toks[i + 1].Is("CATCH"))
                    {
                        i += 2;
                        block.Else = new Stmt { Kind = "BLOCK", Body = ParseBlock(toks, ref i) };
                    }
                }
                return block;
            }
            if (t.Is("IF") || t.Is("WHILE"))
            {
                i++;
                var cond = new List<Tok>();
                int depth = 0;
                while (i < toks.Count && !(depth == 0 && toks[i].T == TT.Word && Starters.Contains(toks[i].V) && !(toks[i].Is("SELECT") && cond.Count > 0 && cond[cond.Count - 1].IsOp("("))))
                {
                    if (toks[i].IsOp("(")) depth++;
                    if (toks[i].IsOp(")")) depth--;
                    cond.Add(toks[i++]);
                }
                var st = new Stmt { Kind = t.V.ToUpperInvariant(), Toks = cond };
                var body = ParseOne(toks, ref i);
                if (body != null) st.Body.Add(body);
                while (i < toks.Count && toks[i].IsOp(";")) i++;
                if (st.Kind == "IF" && i < toks.Count && toks[i].Is("ELSE")) { i++; st.Else = ParseOne(toks, ref i); }
                return st;
            }
            return new Stmt { Toks = ReadSimple(toks, ref i) };
        }

        /// <summary>Statements up to END (and END TRY / END CATCH).</summary>
        private static List<Stmt> ParseBlock(List<Tok> toks, ref int i)
        {
            var list = new List<Stmt>();
            while (i < toks.Count && !toks[i].Is("END"))
            {
                var s = ParseOne(toks, ref i);
                if (s != null) list.Add(s);
            }
            i++;
            if (i < toks.Count && (toks[i].Is("TRY") || toks[i].Is("CATCH"))) i++;
            return list;
        }

        private static List<Tok> ReadSimple(List<Tok> toks, ref int i)
        {
            var stmt = new List<Tok> { toks[i] };
            string first = toks[i].V.ToUpperInvariant();
            i++;
            int depth = 0, caseDepth = 0;
            bool seenSet = false, seenSelect = false, seenValues = false;
            if (first == "BEGIN" || first == "COMMIT" || first == "ROLLBACK" || first == "SAVE")
            {
                // BEGIN TRAN [name] / COMMIT [TRAN [name]]: only the transaction words and a name follow.
                while (i < toks.Count && (toks[i].Is("TRAN") || toks[i].Is("TRANSACTION") || toks[i].Is("WORK") || ((toks[i].T == TT.Name || toks[i].T == TT.Var || (toks[i].T == TT.Word && !Starters.Contains(toks[i].V))) && stmt.Count > 1 && (stmt[stmt.Count - 1].Is("TRAN") || stmt[stmt.Count - 1].Is("TRANSACTION")))))
                    stmt.Add(toks[i++]);
                return stmt;
            }
            while (i < toks.Count)
            {
                Tok t = toks[i];
                if (t.IsOp("(")) depth++;
                else if (t.IsOp(")")) depth--;
                else if (depth == 0 && t.IsOp(";")) { i++; break; }
                else if (t.Is("CASE")) caseDepth++;
                else if (t.Is("END") && caseDepth > 0) { caseDepth--; stmt.Add(t); i++; continue; }
                else if (depth == 0 && caseDepth == 0 && t.T == TT.Word && Starters.Contains(t.V))
                {
                    Tok prev = stmt[stmt.Count - 1];
                    string w = t.V.ToUpperInvariant();
                    bool boundary = true;
                    if (w == "SELECT" && (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || (first == "INSERT" && !seenSelect && !seenValues) || (first == "WITH" && !seenSelect) || (first == "DECLARE" && prev.Is("AS"))))
                        boundary = false;
                    if (w == "SET" && ((first == "UPDATE" && !seenSet) || first == "MERGE")) { boundary = false; seenSet = true; }
                    if (w == "WITH" && i + 1 < toks.Count && toks[i + 1].IsOp("(")) boundary = false;
                    if ((w == "INSERT" || w == "UPDATE" || w == "DELETE") && (first == "MERGE" || first == "WITH" || prev.Is("ON"))) boundary = false;
                    if (w == "DROP" && first == "ALTER") boundary = false;
                    if ((w == "DROP" || w == "CREATE") && first == "WITH") boundary = true;
                    if (boundary) break;
                    if (w == "SELECT") seenSelect = true;
                }
                else if (t.Is("VALUES")) seenValues = true;
                stmt.Add(t); i++;
            }
            return stmt;
        }
        #endregion

        #region rewriting
        /// <summary>
        /// Rewrite deletes every hint named here, so none of them has any effect, whereas SQL
        /// Server applies them to locking and to the choice of index.
        /// </summary>
        private static readonly HashSet<string> Hints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "NOLOCK", "ROWLOCK", "UPDLOCK", "READPAST", "HOLDLOCK", "TABLOCK", "TABLOCKX", "PAGLOCK", "READUNCOMMITTED", "READCOMMITTED", "SERIALIZABLE", "XLOCK", "NOWAIT", "INDEX" };

        public static readonly string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

        /// <summary>Rewrites one statement's tokens into SQLite's forms.</summary>
        public static List<Tok> Rewrite(List<Tok> src)
        {
            var t = new List<Tok>(src);
            // table hints: WITH (NOLOCK), (NOLOCK)
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].IsOp("(") && i + 2 < t.Count && t[i + 1].T == TT.Word && Hints.Contains(t[i + 1].V) && i > 0 && (t[i - 1].IsName || t[i - 1].Is("WITH")))
                {
                    int close = Close(t, i);
                    int from = t[i - 1].Is("WITH") ? i - 1 : i;
                    t.RemoveRange(from, close - from + 1);
                    i = from - 1;
                }
            }
            // qualified names: db.dbo.x, dbo.x, db..x, INFORMATION_SCHEMA.x, sys.x
            for (int i = 0; i < t.Count; i++)
            {
                // Any database prefix is dropped along with dbo or the empty schema of db..x, so
                // db.dbo.x names x in the one local database, where SQL Server would address the
                // table in database db.
                if (t[i].IsName && t[i].V.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < t.Count && t[i + 1].IsOp("."))
                {
                    int from = i;
                    if (i >= 2 && t[i - 1].IsOp(".") && t[i - 2].IsName) from = i - 2;
                    t.RemoveRange(from, i + 2 - from); i = from - 1; continue;
                }
                if (t[i].IsName && i + 2 < t.Count && t[i + 1].IsOp(".") && t[i + 2].IsOp("."))
                { t.RemoveRange(i, 3); i--; continue; }
                if (t[i].IsName && (t[i].V.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase) || t[i].V.Equals("sys", StringComparison.OrdinalIgnoreCase))
                    && i + 2 < t.Count && t[i + 1].IsOp(".") && t[i + 2].IsName)
                {
                    t[i] = new Tok(TT.Name, t[i].V.ToUpperInvariant() + "_" + t[i + 2].V.ToUpperInvariant());
                    t.RemoveRange(i + 1, 2);
                }
            }
            RewriteMethods(t);
            RewriteFunctions(t);
            for (int i = 0; i < t.Count; i++)
                if (t[i].T == TT.Str && DateLiteral(t[i].V) is string date) t[i] = new Tok(TT.Str, date);
            if (t.Count > 0 && t[0].Is("DELETE")) RewriteDelete(t);
            if (t.Count > 0 && t[0].Is("UPDATE")) RewriteUpdate(t);
            if (t.Count > 1 && t[0].Is("INSERT") && !t[1].Is("INTO")) t.Insert(1, new Tok(TT.Word, "INTO"));
            RewriteTop(t);
            RewritePlus(t, 0, t.Count);
            if (t.Count > 0 && t[0].Is("SELECT")) QualifyOrderBy(t);
            return t;
        }

        private static readonly HashSet<string> Methods = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "GetLevel", "ToString", "GetAncestor", "IsDescendantOf", "value" };

        /// <summary>hierarchyid and xml methods: x.GetLevel() → tds_hid_getlevel(x), n.value('a[1]', 'INT') → tds_xml_value(n, 'a[1]', 'INT').</summary>
        private static void RewriteMethods(List<Tok> t)
        {
            for (int i = 1; i + 1 < t.Count; i++)
            {
                if (!(t[i].T == TT.Word && Methods.Contains(t[i].V) && t[i + 1].IsOp("(") && t[i - 1].IsOp("."))) continue;
                string fn = (t[i].V == "value" ? "tds_xml_" : "tds_hid_") + t[i].V.ToLowerInvariant();
                int dot = i - 1, start;
                if (t[dot - 1].IsOp(")"))
                {
                    int depth = 0; start = dot - 1;
                    for (; start >= 0; start--) { if (t[start].IsOp(")")) depth++; else if (t[start].IsOp("(") && --depth == 0) break; }
                    if (start > 0 && t[start - 1].T == TT.Word) start--;
                }
                else
                {
                    start = dot - 1;
                    while (start >= 2 && t[start - 1].IsOp(".") && t[start - 2].IsName) start -= 2;
                }
                int close = Close(t, i + 1);
                var call = new List<Tok> { new Tok(TT.Word, fn), new Tok(TT.Op, "(") };
                call.AddRange(t.GetRange(start, dot - start));
                if (close > i + 2) call.Add(new Tok(TT.Op, ","));
                call.AddRange(t.GetRange(i + 2, close - i - 2));
                call.Add(new Tok(TT.Op, ")"));
                t.RemoveRange(start, close - start + 1);
                t.InsertRange(start, call);
                i = start;
            }
        }

        /// <summary>DELETE t WHERE, DELETE TOP (n) FROM t, DELETE a FROM t a JOIN ...: SQLite's DELETE FROM t WHERE rowid IN (...).</summary>
        private static void RewriteDelete(List<Tok> t)
        {
            int i = 1;
            List<Tok> top = null;
            if (t[i].Is("TOP"))
            {
                int end = t[i + 1].IsOp("(") ? Close(t, i + 1) : i + 1;
                top = t.GetRange(i, end - i + 1);
                t.RemoveRange(i, end - i + 1);
            }
            if (!t[i].Is("FROM"))
            {
                int from = FindTop(t, i + 1, t.Count, "FROM");
                if (from == t.Count) { t.Insert(i, new Tok(TT.Word, "FROM")); }
                else
                {
                    // DELETE alias FROM tbl alias JOIN ... WHERE ...
                    var target = t[i];
                    var rest = t.GetRange(from + 1, t.Count - from - 1);
                    // the table that the target names, by its own name or by its alias
                    string table = rest[0].V;
                    for (int k = 0; k < rest.Count; k++)
                    {
                        if (!rest[k].IsName || (k > 0 && rest[k - 1].IsOp("."))) continue;
                        int a = k + 1 < rest.Count && rest[k + 1].Is("AS") ? k + 2 : k + 1;
                        if (rest[k].V.Equals(target.V, StringComparison.OrdinalIgnoreCase) || (a < rest.Count && rest[a].IsName && rest[a].V.Equals(target.V, StringComparison.OrdinalIgnoreCase) && (k == 0 || rest[k - 1].Is("JOIN") || rest[k - 1].IsOp(","))))
                        { table = rest[k].V; break; }
                    }
                    var sub = new List<Tok> { new Tok(TT.Word, "SELECT"), target, new Tok(TT.Op, "."), new Tok(TT.Word, "rowid"), new Tok(TT.Word, "FROM") };
                    sub.AddRange(rest);
                    t.RemoveRange(1, t.Count - 1);
                    t.AddRange(new[] { new Tok(TT.Word, "FROM"), new Tok(TT.Name, table), new Tok(TT.Word, "WHERE"), new Tok(TT.Word, "rowid"), new Tok(TT.Word, "IN"), new Tok(TT.Op, "(") });
                    t.AddRange(sub);
                    t.Add(new Tok(TT.Op, ")"));
                }
            }
            if (top != null)
            {
                // DELETE FROM t WHERE rowid IN (SELECT TOP (n) rowid FROM t WHERE ...)
                var rest = t.GetRange(2, t.Count - 2);
                var sub = new List<Tok> { new Tok(TT.Word, "SELECT") };
                sub.AddRange(top);
                sub.Add(new Tok(TT.Word, "rowid")); sub.Add(new Tok(TT.Word, "FROM"));
                sub.AddRange(rest);
                t.RemoveRange(3, t.Count - 3);
                t.AddRange(new[] { new Tok(TT.Word, "WHERE"), new Tok(TT.Word, "rowid"), new Tok(TT.Word, "IN"), new Tok(TT.Op, "(") });
                t.AddRange(sub);
                t.Add(new Tok(TT.Op, ")"));
            }
        }

        private static readonly string[] DateFormats = { "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm", "yyyyMMdd HH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff",
            "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss.f", "yyyy-MM-dd HH:mm:ss.ff", "yyyy-MM-dd HH:mm:ss.fffffff" };

        /// <summary>A date literal in a form SQL Server reads the same in every language, as the stored text (yyyy-MM-dd HH:mm:ss.fff).</summary>
        private static string DateLiteral(string s)
        {
            if (s.Length < 8 || s.Length > 27 || !char.IsDigit(s[0]) || !char.IsDigit(s[s.Length - 1])) return null;
            // A dashed date is always read as year-month-day here, whereas SQL Server's datetime
            // reads yyyy-MM-dd HH:mm:ss by the session's DATEFORMAT, so under dmy it takes the
            // middle part as the day.
            if (DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) && d.Year >= 1753 && d.Year <= 9999)
                return Values.DateText(d);
            return null;
        }

        /// <summary>ORDER BY name, where the (first) select list has x.name: SQL Server takes the list's column, SQLite would find the name ambiguous.</summary>
        private static void QualifyOrderBy(List<Tok> t)
        {
            int order = FindTop(t, 0, t.Count, "ORDER");
            if (order >= t.Count - 1 || !t[order + 1].Is("BY")) return;
            int start = t[1].Is("DISTINCT") ? 2 : 1;
            var map = new Dictionary<string, List<Tok>>(StringComparer.OrdinalIgnoreCase);
            var items = new List<List<Tok>>();
            int from = FindTop(t, start, t.Count, "FROM"), s0 = start, depth = 0;
            for (int i = start; i <= from; i++)
            {
                if (i < from && t[i].IsOp("(")) depth++;
                else if (i < from && t[i].IsOp(")")) depth--;
                else if (i == from || (depth == 0 && t[i].IsOp(","))) { items.Add(t.GetRange(s0, i - s0)); s0 = i + 1; }
            }
            foreach (var item in items)
                if (item.Count == 3 && item[0].IsName && item[1].IsOp(".") && item[2].IsName && !map.ContainsKey(item[2].V)) map[item[2].V] = item;
            for (int i = order + 2; i < t.Count; i++)
            {
                if (t[i].Is("LIMIT")) break;
                bool bare = t[i].IsName && (t[i - 1].IsOp(",") || i == order + 2) && !(i + 1 < t.Count && (t[i + 1].IsOp(".") || t[i + 1].IsOp("(")));
                if (bare && map.TryGetValue(t[i].V, out List<Tok> q)) { t.RemoveAt(i); t.InsertRange(i, q); i += 2; }
            }
        }

        private static bool IsJoinWord(Tok k) => k.Is("INNER") || k.Is("LEFT") || k.Is("RIGHT") || k.Is("FULL") || k.Is("CROSS") || k.Is("JOIN") || k.Is("OUTER");

        /// <summary>UPDATE x SET a = y.b FROM t [AS] x INNER JOIN y ON c WHERE w → UPDATE t AS x SET a = y.b FROM y WHERE (c) AND (w);
        /// UPDATE x SET ... FROM y INNER JOIN t [AS] x ON c WHERE w → UPDATE t AS x SET ... FROM y WHERE (c) AND (w).</summary>
        private static void RewriteUpdate(List<Tok> t)
        {
            int set = FindTop(t, 1, t.Count, "SET");
            if (set >= t.Count) return;
            // SET x.a = ...: SQLite names the target's columns bare
            for (int i = set + 1; i + 3 < t.Count; i++)
                if ((t[i - 1].IsOp(",") || i == set + 1) && t[i].IsName && t[i + 1].IsOp(".") && t[i + 2].IsName && t[i + 3].IsOp("=")) t.RemoveRange(i, 2);
            int from = FindTop(t, set + 1, t.Count, "FROM");
            if (from >= t.Count) return;
            int where = FindTop(t, from + 1, t.Count, "WHERE");
            var f = t.GetRange(from + 1, where - from - 1);
            var w = t.GetRange(where, t.Count - where);
            string target = t[1].V;
            string table = f[0].V, alias = null;
            int k = 1;
            if (k < f.Count && f[k].Is("AS")) k++;
            if (k < f.Count && f[k].IsName && !IsJoinWord(f[k]) && !f[k].Is("ON")) alias = f[k++].V;
            var cond = new List<Tok>();
            var rest = new List<Tok>();
            if (!table.Equals(target, StringComparison.OrdinalIgnoreCase) && !(alias ?? "").Equals(target, StringComparison.OrdinalIgnoreCase))
            {
                // the target joined: FROM t ... INNER JOIN u [AS] x ON c ... → UPDATE u AS x ... FROM t ... WHERE (c) AND (w)
                int join = 1;
                for (int depth = 0; join + 1 < f.Count; join++)
                {
                    if (f[join].IsOp("(")) depth++;
                    else if (f[join].IsOp(")")) depth--;
                    else if (depth == 0 && f[join].Is("JOIN") && (!IsJoinWord(f[join - 1]) || f[join - 1].Is("INNER")))
                    {
                        int a = join + 2 < f.Count && f[join + 2].Is("AS") ? join + 3 : join + 2;
                        if ((a < f.Count && f[a].IsName && !f[a].Is("ON") ? f[a].V : f[join + 1].V).Equals(target, StringComparison.OrdinalIgnoreCase)) break;
                    }
                }
                if (join + 1 >= f.Count) return;
                table = f[join + 1].V;
                alias = target;
                int start = f[join - 1].Is("INNER") ? join - 1 : join, on = FindTop(f, join, f.Count, "ON"), end = JoinEnd(f, on + 1);
                if (on < f.Count) cond = f.GetRange(on + 1, end - on - 1);
                rest = f.GetRange(0, start);
                rest.AddRange(f.Skip(end));
            }
            else if (k < f.Count && f[k].IsOp(",")) rest = f.GetRange(k + 1, f.Count - k - 1);
            else if (k < f.Count)
            {
                while (k < f.Count && IsJoinWord(f[k])) k++;
                int on = FindTop(f, k, f.Count, "ON");
                rest = f.GetRange(k, on - k);
                int end = JoinEnd(f, on + 1);
                if (on < f.Count) cond = f.GetRange(on + 1, end - on - 1);
                rest.AddRange(f.Skip(end));
            }
            var head = new List<Tok> { t[0], new Tok(TT.Name, table) };
            if (alias != null) { head.Add(new Tok(TT.Word, "AS")); head.Add(new Tok(TT.Name, alias)); }
            head.AddRange(t.GetRange(set, from - set));
            if (rest.Count > 0) { head.Add(new Tok(TT.Word, "FROM")); head.AddRange(rest); }
            if (cond.Count > 0 || w.Count > 0)
            {
                head.Add(new Tok(TT.Word, "WHERE"));
                if (cond.Count > 0) { head.Add(new Tok(TT.Op, "(")); head.AddRange(cond); head.Add(new Tok(TT.Op, ")")); }
                if (cond.Count > 0 && w.Count > 0) head.Add(new Tok(TT.Word, "AND"));
                if (w.Count > 0) { head.Add(new Tok(TT.Op, "(")); head.AddRange(w.Skip(1)); head.Add(new Tok(TT.Op, ")")); }
            }
            t.Clear();
            t.AddRange(head);
        }

        /// <summary>Where a join's ON condition, begun at start, ends: at the next join of its level or the end.</summary>
        private static int JoinEnd(List<Tok> f, int start)
        {
            int end = start;
            for (int depth = 0; end < f.Count; end++)
            {
                if (f[end].IsOp("(")) depth++;
                else if (f[end].IsOp(")")) depth--;
                else if (depth == 0 && IsJoinWord(f[end])) break;
            }
            return end;
        }

        public static int Close(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")") && --depth == 0) return i;
            }
            throw new SqlErrorException(102, "Incorrect syntax near '('.");
        }

        /// <summary>
        /// ISNULL becomes SQLite's IFNULL, which returns the chosen argument as it is, whereas SQL
        /// Server converts ISNULL's result to the type of its first argument.
        /// </summary>
        private static readonly Dictionary<string, string> Renames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ISNULL", "IFNULL" }, { "LEN", "tds_len" }, { "RIGHT", "tds_right" }, { "CHARINDEX", "tds_charindex" }, { "NEWID", "tds_newid" },
            { "FORMAT", "tds_format" }, { "NCHAR", "char" }, { "CEILING", "tds_ceiling" }, { "FLOOR", "tds_floor" }, { "ROUND", "tds_round" },
            { "POWER", "tds_power" }, { "STRING_AGG", "group_concat" }, { "HASHBYTES", "tds_hashbytes" },
            { "ERROR_MESSAGE", "tds_error_message" }, { "ERROR_NUMBER", "tds_error_number" }, { "ERROR_SEVERITY", "tds_error_severity" }, { "ERROR_STATE", "tds_error_state" },
        };

        private static void RewriteFunctions(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                Tok k = t[i];
                bool call = i + 1 < t.Count && t[i + 1].IsOp("(") && k.T == TT.Word && !(i > 0 && t[i - 1].IsOp("."));
                if (k.T == TT.Var && k.V.StartsWith("@@"))
                {
                    // Only @@identity, @@rowcount and @@trancount are known. Any other @@ function
                    // that SQL Server provides, such as @@ERROR or @@VERSION, fails here with
                    // error 137, as an undeclared variable would.
                    string f = k.V == "@@identity" ? "tds_identity()" : k.V == "@@rowcount" ? "tds_rowcount()" : k.V == "@@trancount" ? "tds_trancount()" : null;
                    if (f == null) throw new SqlErrorException(137, "Must declare the scalar variable \"" + k.V + "\".");
                    t[i] = new Tok(TT.Raw, f);
                    continue;
                }
                if (k.Is("GETDATE") && call)
                {
                    t.RemoveRange(i + 1, 2);
                    // GETDATE gives the local clock with exact milliseconds, whereas SQL Server's
                    // datetime rounds the fraction to .000, .003 or .007 of a second.
                    t[i] = new Tok(TT.Raw, "(" + Now + ")");
                    continue;
                }
                if (!call) continue;
                if (k.Is("CONVERT"))
                {
                    int close = Close(t, i + 1);
                    int comma = FindTop(t, i + 2, close, ",");
                    string type = Join(t.GetRange(i + 2, comma - i - 2)).Replace(" ", "");
                    t.RemoveRange(i + 2, comma - i - 1);
                    t.Insert(i + 2, new Tok(TT.Str, type)); t.Insert(i + 3, new Tok(TT.Op, ","));
                    t[i] = new Tok(TT.Word, "tds_convert");
                }
                else if (k.Is("TRY_PARSE"))
                {
                    // TRY_PARSE(value AS type [USING culture]) → tds_try_parse(value, 'type', culture)
                    int close = Close(t, i + 1);
                    int asAt = FindTop(t, i + 2, close, "AS");
                    if (asAt == close) throw new SqlErrorException(102, "Incorrect syntax near ')'.");
                    int usingAt = FindTop(t, asAt + 1, close, "USING");
                    string type = Join(t.GetRange(asAt + 1, usingAt - asAt - 1)).Replace(" ", "");
                    var culture = usingAt < close ? t.GetRange(usingAt + 1, close - usingAt - 1) : new List<Tok> { new Tok(TT.Word, "NULL") };
                    var args = new List<Tok> { new Tok(TT.Op, ","), new Tok(TT.Str, type), new Tok(TT.Op, ",") };
                    args.AddRange(culture);
                    t.RemoveRange(asAt, close - asAt);
                    t.InsertRange(asAt, args);
                    t[i] = new Tok(TT.Word, "tds_try_parse");
                }
                else if (k.Is("DATEADD") || k.Is("DATEDIFF") || k.Is("DATEPART"))
                {
                    t[i] = new Tok(TT.Word, "tds_" + k.V.ToLowerInvariant());
                    if (t[i + 2].T == TT.Word) t[i + 2] = new Tok(TT.Str, t[i + 2].V.ToLowerInvariant());
                }
                else if (k.Is("YEAR") || k.Is("MONTH") || k.Is("DAY"))
                {
                    t[i] = new Tok(TT.Word, "tds_datepart");
                    t.Insert(i + 2, new Tok(TT.Str, k.V.ToLowerInvariant())); t.Insert(i + 3, new Tok(TT.Op, ","));
                }
                else if (Renames.TryGetValue(k.V, out string to)) t[i] = new Tok(TT.Word, to);
            }
        }

        /// <summary>Index of a top-level token (comma or word) between from and to, or to.</summary>
        public static int FindTop(List<Tok> t, int from, int to, string what)
        {
            int depth = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")")) depth--;
                else if (depth == 0 && (t[i].IsOp(what) || t[i].Is(what))) return i;
            }
            return to;
        }

        /// <summary>SELECT [DISTINCT] TOP n / TOP (n) [PERCENT] → LIMIT n at the end of that SELECT.</summary>
        private static void RewriteTop(List<Tok> t)
        {
            for (int i = t.Count - 1; i >= 0; i--)
            {
                if (!t[i].Is("TOP")) continue;
                int sel = i - 1;
                if (sel >= 0 && (t[sel].Is("DISTINCT") || t[sel].Is("ALL"))) sel--;
                if (sel < 0 || !(t[sel].Is("SELECT") || t[sel].Is("UPDATE") || t[sel].Is("DELETE"))) continue;
                List<Tok> count;
                int end;
                if (t[i + 1].IsOp("(")) { end = Close(t, i + 1); count = t.GetRange(i + 2, end - i - 2); }
                else { end = i + 1; count = new List<Tok> { t[i + 1] }; }
                int removeTo = end;
                if (removeTo + 1 < t.Count && t[removeTo + 1].Is("PERCENT")) removeTo++;
                // WITH TIES is removed, so exactly n rows come back, where SQL Server also returns
                // the rows that tie with the last one on the ORDER BY value.
                if (removeTo + 2 < t.Count && t[removeTo + 1].Is("WITH") && t[removeTo + 2].Is("TIES")) removeTo += 2;
                // Any PERCENT figure removes the limit entirely, so TOP 10 PERCENT returns every
                // row rather than a tenth of them as SQL Server would.
                bool percent = t.Skip(end + 1).Take(removeTo - end).Any(x => x.Is("PERCENT"));
                t.RemoveRange(i, removeTo - i + 1);
                if (percent) continue; // TOP 100 PERCENT: all rows
                // end of this SELECT: the closing parenthesis of its level, or the statement's end
                int depth = 0, j = i;
                for (; j < t.Count; j++)
                {
                    if (t[j].IsOp("(")) depth++;
                    else if (t[j].IsOp(")")) { if (depth == 0) break; depth--; }
                    else if (depth == 0 && (t[j].Is("UNION") || t[j].Is("EXCEPT") || t[j].Is("INTERSECT"))) break;
                }
                var limit = new List<Tok> { new Tok(TT.Word, "LIMIT"), new Tok(TT.Op, "(") };
                limit.AddRange(count); limit.Add(new Tok(TT.Op, ")"));
                t.InsertRange(j, limit);
            }
        }

        private static readonly HashSet<string> ExprStops = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "ON", "WHEN", "THEN", "ELSE", "END", "CASE", "AS", "IS", "IN", "LIKE", "BETWEEN",
            "GROUP", "ORDER", "BY", "HAVING", "SET", "VALUES", "INTO", "JOIN", "LEFT", "INNER", "OUTER", "CROSS", "UNION", "ALL", "DISTINCT", "LIMIT",
            "ASC", "DESC", "EXISTS", "RETURN", "PRINT", "DECLARE", "UPDATE", "INSERT", "DELETE", "ESCAPE", "PARTITION", "COLLATE", "LIMIT"
        };

        /// <summary>a + b → tds_add(a, b), a - b → tds_sub(a, b): T-SQL's + adds numbers and joins strings, both count days on dates.</summary>
        private static void RewritePlus(List<Tok> t, int from, int to)
        {
            // inner groups first (CASE ... END is one operand, as a group in brackets)
            for (int i = from; i < to; i++)
            {
                if (t[i].IsOp("(") || t[i].Is("CASE"))
                {
                    int close = t[i].Is("CASE") ? CaseEnd(t, i) : Close(t, i);
                    int before = t.Count;
                    RewritePlus(t, i + 1, close);
                    int grown = t.Count - before;
                    to += grown;
                    i = close + grown;
                }
            }
            // segments between stops at this level
            int segStart = from, j = from;
            while (true)
            {
                if (j < to && t[j].IsOp("(")) { j = Close(t, j) + 1; continue; }
                if (j < to && t[j].Is("CASE")) { j = CaseEnd(t, j) + 1; continue; }
                if (j >= to || IsStop(t[j]))
                {
                    int grown = RewritePlusSegment(t, segStart, j);
                    j += grown; to += grown;
                    if (j >= to) break;
                    segStart = j + 1;
                }
                j++;
            }
        }

        private static int CaseEnd(List<Tok> t, int start)
        {
            int depth = 0;
            for (int i = start; i < t.Count; i++)
            {
                if (t[i].Is("CASE")) depth++;
                else if (t[i].Is("END") && --depth == 0) return i;
            }
            throw new SqlErrorException(102, "Incorrect syntax near 'CASE'.");
        }

        private static bool IsStop(Tok k)
        {
            if (k.T == TT.Op) return k.V == "," || k.V == "=" || k.V == "<" || k.V == ">" || k.V == "<>" || k.V == "!=" || k.V == ">=" || k.V == "<=" || k.V == ";" || k.V == "+=" || k.V == "-=";
            return k.T == TT.Word && ExprStops.Contains(k.V);
        }

        private static int RewritePlusSegment(List<Tok> t, int from, int to)
        {
            // operand boundaries: binary + and - at this level
            var parts = new List<(string op, List<Tok> toks)>();
            var cur = new List<Tok>();
            string op = null;
            bool hasPlus = false;
            for (int i = from; i < to; i++)
            {
                if (t[i].IsOp("(") || t[i].Is("CASE"))
                {
                    int close = t[i].Is("CASE") ? CaseEnd(t, i) : Close(t, i);
                    cur.AddRange(t.GetRange(i, close - i + 1)); i = close; continue;
                }
                bool binary = cur.Count > 0 && !(cur[cur.Count - 1].T == TT.Op && cur[cur.Count - 1].V != ")");
                if ((t[i].IsOp("+") || t[i].IsOp("-")) && binary)
                {
                    parts.Add((op, cur)); cur = new List<Tok>(); op = t[i].V;
                    hasPlus = true;
                    continue;
                }
                cur.Add(t[i]);
            }
            parts.Add((op, cur));
            if (!hasPlus) return 0;
            var expr = new List<Tok>(parts[0].toks);
            for (int p = 1; p < parts.Count; p++)
            {
                var next = new List<Tok>();
                next.Add(new Tok(TT.Word, parts[p].op == "+" ? "tds_add" : "tds_sub"));
                next.Add(new Tok(TT.Op, "("));
                next.AddRange(expr); next.Add(new Tok(TT.Op, ","));
                next.AddRange(parts[p].toks); next.Add(new Tok(TT.Op, ")"));
                expr = next;
            }
            t.RemoveRange(from, to - from);
            t.InsertRange(from, expr);
            return expr.Count - (to - from);
        }
        #endregion
    }
}
