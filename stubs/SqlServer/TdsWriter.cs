// Stands in for SQL Server (the till's local database): writes the response tokens (LOGINACK,
// ENVCHANGE, COLMETADATA, ROW, DONE*, RETURNSTATUS, ERROR) and the typed column values.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStub
{
    public enum Kind { Int, Bit, Decimal, Money, Float, DateTime, Date, Time, Guid, NVarChar, VarBinary }

    /// <summary>One result column: its T-SQL type as the client sees it.</summary>
    public class ColumnInfo
    {
        public string Name = "";
        public Kind Kind = Kind.NVarChar;
        public int Size = -1;            // bytes for Int/Float/Money, characters (-1 = max) for NVarChar/VarBinary
        public byte Precision = 18, Scale;
        public bool Identity;
        public bool Hierarchy;          // hierarchyid: sent as its path text
    }

    public class TdsWriter
    {
        public const byte TOKEN_DONE = 0xFD, TOKEN_DONEPROC = 0xFE, TOKEN_DONEINPROC = 0xFF;
        public const int DONE_MORE = 0x1, DONE_ERROR = 0x2, DONE_INXACT = 0x4, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        private readonly MemoryStream m_ms = new MemoryStream();
        private readonly BinaryWriter m_w;
        private bool m_error;

        public TdsWriter() { m_w = new BinaryWriter(m_ms); }
        public byte[] ToArray() => m_ms.ToArray();
        public void Raw(byte[] b) => m_w.Write(b);

        private void BVarChar(string s) { m_w.Write((byte)s.Length); m_w.Write(Encoding.Unicode.GetBytes(s)); }
        private void USVarChar(string s) { m_w.Write((ushort)s.Length); m_w.Write(Encoding.Unicode.GetBytes(s)); }

        private void Token(byte token, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            body(new BinaryWriter(ms));
            m_w.Write(token); m_w.Write((ushort)ms.Length); m_w.Write(ms.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Token(0xE3, b => { b.Write(type); b.Write((byte)newValue.Length); b.Write(Encoding.Unicode.GetBytes(newValue)); b.Write((byte)oldValue.Length); b.Write(Encoding.Unicode.GetBytes(oldValue)); });
        }

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            Token(0xE3, b => { b.Write(type); b.Write((byte)newValue.Length); b.Write(newValue); b.Write((byte)oldValue.Length); b.Write(oldValue); });
        }

        public void LoginAck()
        {
            Token(0xAD, b =>
            {
                b.Write((byte)1);
                // The TDS and server version bytes are fixed and never depend on the client's
                // request; real SQL Server reports its own build and the version it negotiated.
                b.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                string name = "Microsoft SQL Server";
                b.Write((byte)name.Length); b.Write(Encoding.Unicode.GetBytes(name));
                b.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            });
        }

        public void Error(int number, byte severity, string message, byte state = 1)
        {
            m_error = true;
            Token(0xAA, b =>
            {
                b.Write(number); b.Write(state); b.Write(severity);
                b.Write((ushort)message.Length); b.Write(Encoding.Unicode.GetBytes(message));
                // The server name is fixed, the procedure name is left empty and the line number
                // is always 1, whereas real SQL Server reports the server, procedure and line
                // where the error arose.
                string server = "KASSA"; b.Write((byte)server.Length); b.Write(Encoding.Unicode.GetBytes(server));
                b.Write((byte)0);
                b.Write(1);
            });
        }

        public void Done(int status, int curCmd, long count, byte token)
        {
            if (m_error) { status |= DONE_ERROR; m_error = false; }
            m_w.Write(token); m_w.Write((ushort)status); m_w.Write((ushort)curCmd); m_w.Write(count);
        }

        public void ReturnStatus(int value) { m_w.Write((byte)0x79); m_w.Write(value); }

        #region result sets
        public void ColMetadata(ColumnInfo[] cols)
        {
            m_w.Write((byte)0x81); m_w.Write((ushort)cols.Length);
            foreach (var c in cols)
            {
                m_w.Write(0);                                                  // user type
                // Every column is marked nullable whatever its data, unlike real SQL Server, which
                // reports each column's actual nullability.
                m_w.Write((ushort)(0x01 | (c.Identity ? 0x10 : 0x08)));         // nullable, updatable / identity
                switch (c.Kind)
                {
                    case Kind.Int: m_w.Write((byte)0x26); m_w.Write((byte)c.Size); break;
                    case Kind.Bit: m_w.Write((byte)0x68); m_w.Write((byte)1); break;
                    // Decimal columns always declare 17-byte values whatever the precision, and
                    // the row values below are written to match, while real SQL Server sizes them
                    // 5, 9, 13 or 17 bytes by precision.
                    case Kind.Decimal: m_w.Write((byte)0x6A); m_w.Write((byte)17); m_w.Write(c.Precision); m_w.Write(c.Scale); break;
                    case Kind.Money: m_w.Write((byte)0x6E); m_w.Write((byte)8); break;
                    case Kind.Float: m_w.Write((byte)0x6D); m_w.Write((byte)(c.Size == 4 ? 4 : 8)); break;
                    case Kind.DateTime: m_w.Write((byte)0x6F); m_w.Write((byte)8); break;
                    case Kind.Date: m_w.Write((byte)0x28); break;
                    // Time columns always declare scale 7 with five-byte values, and money columns
                    // always eight bytes, so smallmoney and the lower time scales of real SQL
                    // Server columns are not reproduced.
                    case Kind.Time: m_w.Write((byte)0x29); m_w.Write((byte)7); break;
                    case Kind.Guid: m_w.Write((byte)0x24); m_w.Write((byte)16); break;
                    case Kind.NVarChar:
                        // Character columns always carry the one fixed collation, unlike real SQL
                        // Server, where each column reports its own collation.
                        m_w.Write((byte)0xE7); m_w.Write((ushort)(c.Size < 0 || c.Size > 4000 ? 0xFFFF : c.Size * 2)); m_w.Write(Collation); break;
                    case Kind.VarBinary:
                        m_w.Write((byte)0xA5); m_w.Write((ushort)(c.Size < 0 || c.Size > 8000 ? 0xFFFF : c.Size)); break;
                }
                BVarChar(c.Name);
            }
        }

        public void Row(ColumnInfo[] cols, object[] values)
        {
            m_w.Write((byte)0xD1);
            for (int i = 0; i < cols.Length; i++) Value(cols[i], values[i]);
        }

        private void Value(ColumnInfo c, object v)
        {
            bool isNull = v == null || v is DBNull;
            bool plp = (c.Kind == Kind.NVarChar && (c.Size < 0 || c.Size > 4000)) || (c.Kind == Kind.VarBinary && (c.Size < 0 || c.Size > 8000));
            if (isNull)
            {
                if (plp) m_w.Write(ulong.MaxValue);
                else if (c.Kind == Kind.NVarChar || c.Kind == Kind.VarBinary) m_w.Write((ushort)0xFFFF);
                else m_w.Write((byte)0);
                return;
            }
            switch (c.Kind)
            {
                case Kind.Int:
                    {
                        long l = Values.ToLong(v);
                        m_w.Write((byte)c.Size);
                        if (c.Size == 1) m_w.Write((byte)l); else if (c.Size == 2) m_w.Write((short)l); else if (c.Size == 4) m_w.Write((int)l); else m_w.Write(l);
                        break;
                    }
                case Kind.Bit: m_w.Write((byte)1); m_w.Write((byte)(Values.ToDouble(v) != 0 ? 1 : 0)); break;
                case Kind.Float:
                    if (c.Size == 4) { m_w.Write((byte)4); m_w.Write((float)Values.ToDouble(v)); }
                    else { m_w.Write((byte)8); m_w.Write(Values.ToDouble(v)); }
                    break;
                case Kind.Money:
                    {
                        long l = (long)Math.Round(Values.ToDecimal(v) * 10000m);
                        m_w.Write((byte)8); m_w.Write((int)(l >> 32)); m_w.Write((uint)l);
                        break;
                    }
                case Kind.Decimal:
                    {
                        decimal d = Math.Round(Values.ToDecimal(v), c.Scale, MidpointRounding.AwayFromZero);
                        decimal unscaled = Math.Abs(d);
                        for (int i = 0; i < c.Scale; i++) unscaled *= 10;
                        int[] bits = decimal.GetBits(decimal.Truncate(unscaled));
                        m_w.Write((byte)17); m_w.Write((byte)(d < 0 ? 0 : 1));
                        m_w.Write(bits[0]); m_w.Write(bits[1]); m_w.Write(bits[2]); m_w.Write(0);
                        break;
                    }
                case Kind.DateTime:
                    {
                        DateTime dt = Values.ToDateTime(v);
                        var baseDate = new DateTime(1900, 1, 1);
                        int days = (int)(dt.Date - baseDate).TotalDays;
                        uint ticks = (uint)Math.Round((dt - dt.Date).TotalMilliseconds * 0.3);
                        m_w.Write((byte)8); m_w.Write(days); m_w.Write(ticks);
                        break;
                    }
                case Kind.Date:
                    {
                        int days = (int)(Values.ToDateTime(v).Date - DateTime.MinValue).TotalDays;
                        m_w.Write((byte)3); m_w.Write((byte)days); m_w.Write((byte)(days >> 8)); m_w.Write((byte)(days >> 16));
                        break;
                    }
                case Kind.Time:
                    {
                        long ticks = TimeSpan.Parse(Values.ToText(v), CultureInfo.InvariantCulture).Ticks;
                        m_w.Write((byte)5);
                        for (int i = 0; i < 5; i++) m_w.Write((byte)(ticks >> (8 * i)));
                        break;
                    }
                case Kind.Guid:
                    m_w.Write((byte)16); m_w.Write(v is byte[] gb && gb.Length == 16 ? gb : Guid.Parse(Values.ToText(v)).ToByteArray()); break;
                case Kind.NVarChar:
                case Kind.VarBinary:
                    {
                        byte[] b = c.Kind == Kind.VarBinary ? (v as byte[] ?? Encoding.UTF8.GetBytes(Values.ToText(v))) : Encoding.Unicode.GetBytes(c.Hierarchy ? Functions.HierarchyDecode(Values.ToText(v)) : Values.ToText(v));
                        if (plp)
                        {
                            m_w.Write((ulong)b.Length);
                            if (b.Length > 0) { m_w.Write(b.Length); m_w.Write(b); }
                            m_w.Write(0);
                        }
                        else { m_w.Write((ushort)b.Length); m_w.Write(b); }
                        break;
                    }
            }
        }
        #endregion
    }

    /// <summary>Conversions between what SQLite holds and the T-SQL types.</summary>
    public static class Values
    {
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public static string DateText(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

        public static long ToLong(object v)
        {
            switch (v)
            {
                case long l: return l;
                case double d: return (long)d;
                case byte[] b: return b.Length >= 8 ? BitConverter.ToInt64(b, 0) : b.Length > 0 ? b[0] : 0;
                default:
                    string s = ToText(v).Trim();
                    if (long.TryParse(s, NumberStyles.Integer, Inv, out long r)) return r;
                    if (bool.TryParse(s, out bool f)) return f ? 1 : 0;
                    return (long)double.Parse(s, Inv);
            }
        }

        public static double ToDouble(object v)
        {
            switch (v)
            {
                case long l: return l;
                case double d: return d;
                default:
                    string s = ToText(v).Trim();
                    if (bool.TryParse(s, out bool f)) return f ? 1 : 0;
                    return double.Parse(s, Inv);
            }
        }

        public static decimal ToDecimal(object v)
        {
            switch (v)
            {
                case long l: return l;
                case double d: return (decimal)d;
                default: return decimal.Parse(ToText(v).Trim(), NumberStyles.Float, Inv);
            }
        }

        public static DateTime ToDateTime(object v)
        {
            switch (v)
            {
                case long l: return new DateTime(1900, 1, 1).AddDays(l);
                case double d: return new DateTime(1900, 1, 1).AddDays(d);
                default: return DateTime.Parse(ToText(v), Inv, DateTimeStyles.AllowWhiteSpaces);
            }
        }

        public static string ToText(object v)
        {
            switch (v)
            {
                case null: return null;
                case DBNull _: return null;
                case string s: return s;
                case double d: return d.ToString("R", Inv);
                case byte[] b: return Encoding.UTF8.GetString(b);
                default: return Convert.ToString(v, Inv);
            }
        }
    }
}
