// Stands in for SQL Server (the till's local database): the T-SQL functions that SQLite lacks
// (CONVERT, DATEADD/DATEDIFF/DATEPART, + on strings and dates, LEN, RIGHT, CHARINDEX, FORMAT, NEWID,
// @@IDENTITY ...), registered on each SQLite connection as tds_* functions.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    public static class Functions
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly Regex DateRx = new Regex(@"^\d{4}-\d{2}-\d{2}( \d{2}:\d{2}(:\d{2}(\.\d{1,7})?)?)?$");

        public static bool IsNull(object v) => v == null || v is DBNull;
        public static bool IsDateText(object v) => v is string s && DateRx.IsMatch(s);

        public static void Register(SqliteConnection c, Session s)
        {
            void F(string name, Func<object[], object> f, bool det = true) => c.CreateFunction(name, f, det);
            F("tds_add", a => Add(a[0], a[1], 1));
            F("tds_sub", a => Add(a[0], a[1], -1));
            F("tds_convert", a => Convert((string)a[0], a[1], a.Length > 2 && !IsNull(a[2]) ? (int)Values.ToLong(a[2]) : 0));
            F("tds_try_parse", a => TryParse(a[0], (string)a[1], IsNull(a[2]) ? null : Values.ToText(a[2])));
            F("tds_dateadd", a => IsNull(a[1]) || IsNull(a[2]) ? null : Values.DateText(DateAdd((string)a[0], Values.ToDouble(a[1]), Values.ToDateTime(a[2]))));
            F("tds_datediff", a => IsNull(a[1]) || IsNull(a[2]) ? null : (object)DateDiff((string)a[0], Values.ToDateTime(a[1]), Values.ToDateTime(a[2])));
            F("tds_datepart", a => IsNull(a[1]) ? null : (object)(Part((string)a[0]) == "weekday" ? ((int)Values.ToDateTime(a[1]).DayOfWeek + 7 - s.DateFirst % 7) % 7 + 1 : DatePart((string)a[0], Values.ToDateTime(a[1]))), false);
            F("tds_len", a => IsNull(a[0]) ? null : (object)(long)Values.ToText(a[0]).TrimEnd(' ').Length);
            F("tds_right", a => { if (IsNull(a[0]) || IsNull(a[1])) return null; string t = Values.ToText(a[0]); int n = Math.Min(t.Length, Math.Max(0, (int)Values.ToLong(a[1]))); return t.Substring(t.Length - n); });
            F("tds_charindex", a =>
            {
                if (IsNull(a[0]) || IsNull(a[1])) return null;
                int start = a.Length > 2 && !IsNull(a[2]) ? Math.Max(1, (int)Values.ToLong(a[2])) : 1;
                string hay = Values.ToText(a[1]);
                if (start > hay.Length) return 0L;
                return (long)(hay.IndexOf(Values.ToText(a[0]), start - 1, StringComparison.OrdinalIgnoreCase) + 1);
            });
            F("tds_newid", a => Guid.NewGuid().ToString().ToUpperInvariant(), false);
            F("tds_format", a => IsNull(a[0]) ? null : Format(a[0], Values.ToText(a[1]), a.Length > 2 ? Values.ToText(a[2]) : null));
            F("tds_ceiling", a => IsNull(a[0]) ? null : Num(Math.Ceiling(Values.ToDouble(a[0])), a[0]));
            F("tds_floor", a => IsNull(a[0]) ? null : Num(Math.Floor(Values.ToDouble(a[0])), a[0]));
            F("tds_round", a =>
            {
                if (IsNull(a[0])) return null;
                int digits = (int)Values.ToLong(a[1]);
                decimal d = Values.ToDecimal(a[0]), f = (decimal)Math.Pow(10, digits);
                decimal r = a.Length > 2 && Values.ToLong(a[2]) != 0 ? decimal.Truncate(d * f) / f : Math.Round(d * f, MidpointRounding.AwayFromZero) / f;
                return Num((double)r, a[0]);
            });
            F("tds_power", a => IsNull(a[0]) || IsNull(a[1]) ? null : Num(Math.Pow(Values.ToDouble(a[0]), Values.ToDouble(a[1])), a[0]));
            F("tds_hashbytes", a =>
            {
                if (IsNull(a[1])) return null;
                // Text is hashed as UTF-16 here even when it came from a varchar, which SQL Server
                // hashes in its single-byte code page, so such digests differ.
                byte[] data = a[1] is byte[] b ? b : Encoding.Unicode.GetBytes(Values.ToText(a[1]));
                switch (Values.ToText(a[0]).ToUpperInvariant())
                {
                    case "MD5": return System.Security.Cryptography.MD5.HashData(data);
                    case "SHA1": return System.Security.Cryptography.SHA1.HashData(data);
                    case "SHA2_512": return System.Security.Cryptography.SHA512.HashData(data);
                    // Every other name, SHA included, hashes with SHA-256 here, whereas SQL Server
                    // reads SHA as SHA-1.
                    default: return System.Security.Cryptography.SHA256.HashData(data);
                }
            });
            F("tds_normdate", a =>
            {
                object v = a[0];
                if (IsNull(v) || (v is string t && DateRx.IsMatch(t) && t.Length == 23)) return v;
                try
                {
                    if (v is long l && l >= 17530101 && l <= 99991231 && DateTime.TryParseExact(l.ToString(Inv), "yyyyMMdd", Inv, DateTimeStyles.None, out DateTime ymd)) return Values.DateText(ymd);
                    return Values.DateText(ParseDate(v, 0));
                }
                catch (Exception) { return v; }
            });
            F("tds_identity", a => s.LastIdentity, false);
            F("tds_rowcount", a => s.RowCount, false);
            F("tds_trancount", a => (long)s.TranCount, false);
            F("tds_error_message", a => s.LastError?.Message, false);
            F("tds_error_number", a => (object)(long?)s.LastError?.Number, false);
            // ERROR_SEVERITY and ERROR_STATE give a fixed 16 and 1 here rather than the severity
            // and state of the error actually raised.
            F("tds_error_severity", a => s.LastError == null ? null : (object)16L, false);
            F("tds_error_state", a => s.LastError == null ? null : (object)1L, false);
            // hierarchyid, kept as its path with each number led by a letter for its length ('/1/10/' as '/a1/b10/'), so that text order is hierarchyid order
            F("tds_hid_encode", a => IsNull(a[0]) ? null : HierarchyEncode(Values.ToText(a[0])));
            F("tds_hid_getlevel", a => IsNull(a[0]) ? null : (object)(long)Segments(Values.ToText(a[0])).Length);
            F("tds_hid_tostring", a => IsNull(a[0]) ? null : HierarchyDecode(Values.ToText(a[0])));
            F("tds_hid_getancestor", a =>
            {
                if (IsNull(a[0])) return null;
                var seg = Segments(HierarchyEncode(Values.ToText(a[0])));
                int n = (int)Values.ToLong(a[1]);
                return n > seg.Length ? null : "/" + string.Concat(seg.Take(seg.Length - n).Select(x => x + "/"));
            });
            F("tds_hid_isdescendantof", a => IsNull(a[0]) || IsNull(a[1]) ? null
                : (object)(HierarchyEncode(Values.ToText(a[0])).StartsWith(HierarchyEncode(Values.ToText(a[1])), StringComparison.Ordinal) ? 1L : 0L));
            // SQL_Latin1_General_CP1_CI_AS: case-insensitive beyond ASCII (Ä = ä), trailing blanks not counted; LOWER beyond ASCII too
            c.CreateCollation("NOCASE", (x, y) => string.Compare(x.TrimEnd(' '), y.TrimEnd(' '), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase));
            F("lower", a => IsNull(a[0]) ? null : Values.ToText(a[0]).ToLowerInvariant());
            // xml: node.value('path', 'type') on a node kept as its XML text
            F("tds_xml_value", a =>
            {
                if (IsNull(a[0])) return null;
                // Takes the first node the path yields, where SQL Server's value() refuses a path
                // that is not a singleton.
                var found = ((System.Collections.IEnumerable)System.Xml.XPath.Extensions.XPathEvaluate(System.Xml.Linq.XElement.Parse(Values.ToText(a[0])), Values.ToText(a[1])))
                    .Cast<System.Xml.Linq.XObject>().FirstOrDefault();
                string text = found is System.Xml.Linq.XElement e ? e.Value : found is System.Xml.Linq.XAttribute at ? at.Value : null;
                return text == null ? null : Convert(Values.ToText(a[2]), text, 0);
            });
        }

        private static string[] Segments(string path) => path.Split('/', StringSplitOptions.RemoveEmptyEntries);

        public static string HierarchyEncode(string path) =>
            "/" + string.Concat(Segments(path).Select(x => (char.IsLetter(x[0]) ? x : (char)('a' + x.Split('.')[0].Length - 1) + x) + "/"));

        public static string HierarchyDecode(string path) => "/" + string.Concat(Segments(path).Select(x => (char.IsLetter(x[0]) ? x.Substring(1) : x) + "/"));

        private static object Num(double d, object like) => like is long ? (object)(long)d : d;

        private static object Add(object a, object b, int sign)
        {
            if (IsNull(a) || IsNull(b)) return null;
            if (sign > 0 && a is string sa && b is string sb && !(IsDateText(sa) && !IsDateText(sb) && double.TryParse(sb, NumberStyles.Float, Inv, out _))) return sa + sb;
            if (IsDateText(a) && !IsDateText(b)) return Values.DateText(Values.ToDateTime(a).AddDays(sign * Values.ToDouble(b)));
            if (IsDateText(a) && IsDateText(b)) return Values.DateText(Values.ToDateTime(a) + sign * (Values.ToDateTime(b) - new DateTime(1900, 1, 1)));
            object x = Number(a), y = Number(b);
            if (x is long lx && y is long ly) return lx + sign * ly;
            return Values.ToDouble(x) + sign * Values.ToDouble(y);
        }

        private static object Number(object v)
        {
            if (v is long || v is double) return v;
            string t = Values.ToText(v).Trim();
            if (long.TryParse(t, NumberStyles.Integer, Inv, out long l)) return l;
            if (double.TryParse(t, NumberStyles.Float, Inv, out double d)) return d;
            throw new SqliteException("Conversion failed when converting the varchar value '" + t + "' to data type int.", 245);
        }

        /// <summary>CONVERT(type, value[, style]) and CAST(value AS type).</summary>
        public static object Convert(string type, object v, int style)
        {
            if (IsNull(v)) return null;
            var info = TypeInfo.Parse(type);
            if (info.Hierarchy) return HierarchyEncode(Values.ToText(v));
            string t = type.ToUpperInvariant();
            switch (info.Kind)
            {
                case Kind.Int:
                    if (v is string si && IsDateText(si)) return (long)(Values.ToDateTime(si) - new DateTime(1900, 1, 1)).TotalDays;
                    if (v is double dv) return (long)dv;
                    return Values.ToLong(v);
                case Kind.Bit: return Values.ToDouble(v) != 0 ? 1L : 0L;
                // Decimal and money results come back as double here, so they lose SQL Server's
                // exact decimal precision beyond about 15 digits.
                case Kind.Decimal: return (double)Math.Round(Values.ToDecimal(v), info.Scale, MidpointRounding.AwayFromZero);
                case Kind.Money: return (double)Math.Round(Values.ToDecimal(v), 4, MidpointRounding.AwayFromZero);
                case Kind.Float: return Values.ToDouble(v);
                case Kind.DateTime: return Values.DateText(ParseDate(v, style));
                case Kind.Date: return Values.DateText(ParseDate(v, style).Date);
                case Kind.Time: return ParseDate(v, style).TimeOfDay.ToString("c", Inv);
                case Kind.Guid: return Values.ToText(v).ToUpperInvariant();
                case Kind.VarBinary: return v is byte[] ? v : Encoding.Unicode.GetBytes(Values.ToText(v));
                default:
                    string text;
                    // only the stored form of a datetime (yyyy-MM-dd HH:mm:ss.fff) is taken as one; other text stays text
                    bool date = v is string ds && ds.Length == 23 && IsDateText(ds);
                    if (date && style != 0) text = DateStyle(Values.ToDateTime(v), style);
                    else if (date) text = Values.ToDateTime(v).ToString("MMM d yyyy h:mmtt", Inv);
                    else text = Values.ToText(v);
                    if (info.Size > 0 && text.Length > info.Size) text = text.Substring(0, info.Size);
                    return text;
            }
        }

        /// <summary>TRY_PARSE(value AS type [USING culture]): text read as a number of that culture (the session's
        /// language, here en-US, without USING), NULL where it isn't one.</summary>
        public static object TryParse(object v, string type, string culture)
        {
            if (IsNull(v)) return null;
            var c = CultureInfo.GetCultureInfo(culture ?? "en-US");
            string s = Values.ToText(v).Trim();
            switch (TypeInfo.Parse(type).Kind)
            {
                case Kind.Int: return long.TryParse(s, NumberStyles.Integer | NumberStyles.AllowThousands, c, out long l) ? l : null;
                case Kind.Decimal: case Kind.Money: case Kind.Float:
                    return decimal.TryParse(s, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, c, out decimal d) ? Convert(type, (double)d, 0) : null;
                default: throw new SqliteException("Invalid data type " + type + " in function TRY_PARSE.", 10761);
            }
        }

        private static DateTime ParseDate(object v, int style)
        {
            if (!(v is string s)) return Values.ToDateTime(v);
            s = s.Trim();
            // a time of day alone is that time on 1900-01-01
            if (Regex.IsMatch(s, @"^\d{1,2}:\d{2}(:\d{2}(\.\d+)?)?$") && TimeSpan.TryParse(s, Inv, out TimeSpan time)) return new DateTime(1900, 1, 1) + time;
            string[] formats = style == 104 || style == 4 ? new[] { "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy HH:mm", "d.M.yyyy" }
                : style == 103 ? new[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss" }
                : style == 112 ? new[] { "yyyyMMdd" } : new string[0];
            if (formats.Length > 0 && DateTime.TryParseExact(s, formats, Inv, DateTimeStyles.None, out DateTime d)) return d;
            if (DateTime.TryParseExact(s, new[] { "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm" }, Inv, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            throw new SqliteException("Conversion failed when converting date and/or time from character string.", 241);
        }

        private static string DateStyle(DateTime d, int style)
        {
            switch (style)
            {
                case 104: return d.ToString("dd.MM.yyyy", Inv);
                case 4: return d.ToString("dd.MM.yy", Inv);
                case 103: return d.ToString("dd/MM/yyyy", Inv);
                case 101: return d.ToString("MM/dd/yyyy", Inv);
                case 108: case 8: return d.ToString("HH:mm:ss", Inv);
                case 112: return d.ToString("yyyyMMdd", Inv);
                case 23: return d.ToString("yyyy-MM-dd", Inv);
                case 114: return d.ToString("HH:mm:ss:fff", Inv);
                case 120: case 20: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                case 121: case 21: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
                case 126: case 127: return d.ToString("yyyy-MM-ddTHH:mm:ss.fff", Inv);
                default: return d.ToString("MMM d yyyy h:mmtt", Inv);
            }
        }

        private static string Part(string p)
        {
            switch (p.ToLowerInvariant())
            {
                case "yy": case "yyyy": return "year";
                case "qq": case "q": return "quarter";
                case "mm": case "m": return "month";
                case "dy": case "y": return "dayofyear";
                case "dd": case "d": return "day";
                case "wk": case "ww": return "week";
                case "dw": case "w": return "weekday";
                case "hh": return "hour";
                case "mi": case "n": return "minute";
                case "ss": case "s": return "second";
                case "ms": return "millisecond";
                case "isowk": case "isoww": return "iso_week";
                default: return p.ToLowerInvariant();
            }
        }

        private static DateTime DateAdd(string part, double n, DateTime d)
        {
            int i = (int)n;
            switch (Part(part))
            {
                case "year": return d.AddYears(i);
                case "quarter": return d.AddMonths(3 * i);
                case "month": return d.AddMonths(i);
                case "day": case "dayofyear": case "weekday": return d.AddDays(i);
                case "week": return d.AddDays(7 * i);
                case "hour": return d.AddHours(i);
                case "minute": return d.AddMinutes(i);
                case "second": return d.AddSeconds(i);
                case "millisecond": return d.AddMilliseconds(i);
                default: throw new SqliteException("'" + part + "' is not a recognized dateadd option.", 155);
            }
        }

        private static long DateDiff(string part, DateTime a, DateTime b)
        {
            switch (Part(part))
            {
                case "year": return b.Year - a.Year;
                case "quarter": return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case "month": return (b.Year - a.Year) * 12 + b.Month - a.Month;
                // Part maps dw and w to "weekday", which this switch lacks, so DATEDIFF by weekday
                // throws here, while SQL Server counts it in days.
                case "day": case "dayofyear": return (long)(b.Date - a.Date).TotalDays;
                case "week": return (long)(b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7;
                case "hour": return (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                case "minute": return (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                case "second": return (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                case "millisecond": return (long)(b - a).TotalMilliseconds;
                default: throw new SqliteException("'" + part + "' is not a recognized datediff option.", 155);
            }
        }

        private static long Trunc(DateTime d, long unit) => d.Ticks / unit * unit;

        private static long DatePart(string part, DateTime d)
        {
            switch (Part(part))
            {
                case "year": return d.Year;
                case "quarter": return (d.Month - 1) / 3 + 1;
                case "month": return d.Month;
                case "dayofyear": return d.DayOfYear;
                case "day": return d.Day;
                // Counts weeks from Sunday whatever the session's DATEFIRST, whereas SQL Server's
                // DATEPART(week) follows DATEFIRST as the weekday branch in Register does.
                case "week": return (d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1;
                case "weekday": return (int)d.DayOfWeek + 1;
                case "hour": return d.Hour;
                case "minute": return d.Minute;
                case "second": return d.Second;
                case "millisecond": return d.Millisecond;
                case "iso_week": return ISOWeek.GetWeekOfYear(d);
                default: throw new SqliteException("'" + part + "' is not a recognized datepart option.", 155);
            }
        }

        /// <summary>
        /// A format string .NET rejects throws here, where SQL Server's FORMAT returns NULL; and
        /// text values come back unchanged, where SQL Server rejects them as an invalid argument
        /// type.
        /// </summary>
        private static object Format(object v, string format, string culture)
        {
            var ci = culture != null ? CultureInfo.GetCultureInfo(culture) : CultureInfo.GetCultureInfo("en-US");
            if (IsDateText(v)) return Values.ToDateTime(v).ToString(format, ci);
            if (v is long l) return l.ToString(format, ci);
            if (v is double d) return ((decimal)d).ToString(format, ci);
            return Values.ToText(v);
        }
    }
}
