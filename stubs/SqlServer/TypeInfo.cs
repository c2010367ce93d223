// Stands in for SQL Server (the till's local database): reads a declared T-SQL column type
// (as kept in the SQLite table definition) into the type that the client is told.
using System;
using System.Text.RegularExpressions;

namespace SqlServerStub
{
    public static class TypeInfo
    {
        private static readonly Regex Rx = new Regex(@"^\s*(\w+)\s*(?:\(\s*(-?\w+)\s*(?:,\s*(\d+)\s*)?\))?", RegexOptions.IgnoreCase);

        public static ColumnInfo Parse(string decl)
        {
            var c = new ColumnInfo();
            var m = Rx.Match(decl ?? "");
            string b = m.Success ? m.Groups[1].Value.ToUpperInvariant() : "";
            string a1 = m.Groups[2].Value, a2 = m.Groups[3].Value;
            int n = a1.Length == 0 || a1.Equals("MAX", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(a1);
            c.Identity = decl != null && decl.IndexOf("IDENTITY", StringComparison.OrdinalIgnoreCase) >= 0;
            switch (b)
            {
                case "INT": case "INTEGER": c.Kind = Kind.Int; c.Size = 4; break;
                case "BIGINT": c.Kind = Kind.Int; c.Size = 8; break;
                case "SMALLINT": c.Kind = Kind.Int; c.Size = 2; break;
                case "TINYINT": c.Kind = Kind.Int; c.Size = 1; break;
                case "BIT": c.Kind = Kind.Bit; break;
                case "DECIMAL": case "NUMERIC": case "DEC":
                    c.Kind = Kind.Decimal; c.Precision = (byte)(n > 0 ? n : 18); c.Scale = (byte)(a2.Length > 0 ? int.Parse(a2) : 0); break;
                case "MONEY": case "SMALLMONEY": c.Kind = Kind.Money; break;
                // FLOAT always gets 8 bytes here, whatever its argument. SQL Server stores
                // FLOAT(1) to FLOAT(24) as a 4-byte REAL.
                case "FLOAT": case "DOUBLE": c.Kind = Kind.Float; c.Size = 8; break;
                case "REAL": c.Kind = Kind.Float; c.Size = 4; break;
                case "DATETIME": case "SMALLDATETIME": case "DATETIME2": case "DATETIMEOFFSET": c.Kind = Kind.DateTime; break;
                case "DATE": c.Kind = Kind.Date; break;
                case "TIME": c.Kind = Kind.Time; break;
                case "UNIQUEIDENTIFIER": c.Kind = Kind.Guid; break;
                case "VARBINARY": case "BINARY": case "IMAGE": case "TIMESTAMP": case "ROWVERSION": case "BLOB":
                    c.Kind = Kind.VarBinary; c.Size = b == "IMAGE" || b == "BLOB" ? -1 : b == "TIMESTAMP" || b == "ROWVERSION" ? 8 : a1.Length == 0 ? 1 : n; break;
                case "NVARCHAR": case "VARCHAR": case "NCHAR": case "CHAR": case "CHARACTER":
                    c.Kind = Kind.NVarChar; c.Size = a1.Length == 0 ? 1 : n; break;
                case "SYSNAME": c.Kind = Kind.NVarChar; c.Size = 128; break;
                // A type name the switch does not know becomes unlimited NVARCHAR in this stub,
                // whereas SQL Server refuses a column declared with an undefined type.
                default: c.Kind = Kind.NVarChar; c.Size = -1; c.Hierarchy = b == "HIERARCHYID"; break; // NTEXT, TEXT, XML, HIERARCHYID
            }
            return c;
        }

        /// <summary>SQLite affinity-compatible check: may a value of this storage class be sent as this type?</summary>
        public static bool Fits(ColumnInfo c, object v, bool strict = false)
        {
            if (strict && c.Kind == Kind.NVarChar && v != null && !(v is DBNull)) return v is string;
            if (v == null || v is DBNull) return true;
            switch (c.Kind)
            {
                case Kind.Int: case Kind.Bit: return v is long || (v is double d && d == Math.Floor(d));
                case Kind.Decimal: case Kind.Money: case Kind.Float: return v is long || v is double;
                case Kind.DateTime: case Kind.Date: return Functions.IsDateText(v);
                case Kind.VarBinary: return v is byte[];
                case Kind.Guid: return v is string s && Guid.TryParse(s, out _);
                case Kind.Time: return v is string t && TimeSpan.TryParse(t, out _);
                default: return v is string || v is long || v is double;
            }
        }
    }
}
