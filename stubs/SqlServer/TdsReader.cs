// Stands in for SQL Server (the till's local database): reads the typed parameter values of an
// RPC request (TYPE_INFO followed by the value) into plain values for SQLite.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStub
{
    public class TdsReader
    {
        private readonly byte[] m_data;
        public int Pos;
        public TdsReader(byte[] data, int pos) { m_data = data; Pos = pos; }

        public byte Byte() => m_data[Pos++];
        public int UShort() { int v = BitConverter.ToUInt16(m_data, Pos); Pos += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(m_data, Pos); Pos += 4; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(m_data, Pos, b, 0, n); Pos += n; return b; }
        public string Chars(int n) { string s = Encoding.Unicode.GetString(m_data, Pos, n * 2); Pos += n * 2; return s; }
        public string BVarChar() => Chars(Byte());

        /// <summary>TYPE_INFO and value; strings stay strings, numbers become long/double, dates text.</summary>
        public object TypedValue()
        {
            byte type = Byte();
            switch (type)
            {
                case 0x1F: return DBNull.Value;                                   // NULL
                case 0x30: return (long)Byte();                                   // INT1
                case 0x32: return (long)Byte();                                   // BIT
                case 0x34: return (long)BitConverter.ToInt16(Bytes(2), 0);        // INT2
                case 0x38: return (long)BitConverter.ToInt32(Bytes(4), 0);        // INT4
                case 0x7F: return BitConverter.ToInt64(Bytes(8), 0);             // INT8
                case 0x3B: return (double)BitConverter.ToSingle(Bytes(4), 0);     // FLT4
                case 0x3E: return BitConverter.ToDouble(Bytes(8), 0);            // FLT8
                case 0x3C: return Money(Bytes(8));
                case 0x7A: return (double)(BitConverter.ToInt32(Bytes(4), 0) / 10000m);
                case 0x3D: return DateTime8(Bytes(8));
                case 0x3A: return DateTime4(Bytes(4));
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    {
                        Byte(); // max length
                        int len = Byte();
                        if (len == 0) return DBNull.Value;
                        byte[] b = Bytes(len);
                        switch (type)
                        {
                            case 0x24: return new Guid(b).ToString().ToUpperInvariant();
                            case 0x6D: return len == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                            case 0x6E: return len == 4 ? (double)(BitConverter.ToInt32(b, 0) / 10000m) : Money(b);
                            case 0x6F: return len == 4 ? DateTime4(b) : DateTime8(b);
                            default:
                                long v = len == 1 ? b[0] : len == 2 ? BitConverter.ToInt16(b, 0) : len == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                                return v;
                        }
                    }
                case 0x6A: case 0x6C:
                    {
                        Byte(); Byte(); int scale = Byte();
                        int len = Byte();
                        if (len == 0) return DBNull.Value;
                        byte sign = Byte();
                        var b = Bytes(len - 1);
                        var mag = new byte[16];
                        Buffer.BlockCopy(b, 0, mag, 0, Math.Min(12, b.Length));
                        // Only the low 12 bytes of the magnitude are kept and the result becomes a
                        // double, so values beyond 96 bits or with more than about 15 significant
                        // digits lose precision, which real SQL Server keeps up to precision 38.
                        var d = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), sign == 0, (byte)scale);
                        return (double)d;
                    }
                case 0x28: // DATE
                    {
                        int len = Byte();
                        if (len == 0) return DBNull.Value;
                        return Values.DateText(new DateTime(1, 1, 1).AddDays(Int3()));
                    }
                case 0x29: case 0x2A: case 0x2B: // TIME, DATETIME2, DATETIMEOFFSET
                    {
                        int scale = Byte();
                        int len = Byte();
                        if (len == 0) return DBNull.Value;
                        int timeLen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                        var tb = new byte[8];
                        Buffer.BlockCopy(Bytes(timeLen), 0, tb, 0, timeLen);
                        long ticks = BitConverter.ToInt64(tb, 0);
                        for (int i = scale; i < 7; i++) ticks *= 10;
                        if (type == 0x29) return new TimeSpan(ticks).ToString("c");
                        var dt = new DateTime(1, 1, 1).AddDays(Int3()).AddTicks(ticks);
                        // The two-byte offset of DATETIMEOFFSET is skipped, so the text holds the
                        // UTC time without its offset, unlike real SQL Server, which keeps the
                        // offset.
                        if (type == 0x2B) Pos += 2;
                        return Values.DateText(dt);
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int max = UShort();
                        bool unicode = type == 0xE7 || type == 0xEF, binary = type == 0xA5 || type == 0xAD;
                        if (!binary) Bytes(5); // collation
                        byte[] b;
                        if (max == 0xFFFF) b = Plp();
                        else
                        {
                            int len = UShort();
                            b = len == 0xFFFF ? null : Bytes(len);
                        }
                        if (b == null) return DBNull.Value;
                        if (binary) return b;
                        // Non-Unicode text is decoded as Latin-1 whatever the collation bytes say,
                        // whereas real SQL Server uses the code page of the sent collation.
                        return unicode ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
                    }
                case 0x63: case 0x23: case 0x22: // NTEXT, TEXT, IMAGE
                    {
                        Int();
                        if (type != 0x22) Bytes(5);
                        int len = Int();
                        if (len == -1) return DBNull.Value;
                        byte[] b = Bytes(len);
                        return type == 0x22 ? b : type == 0x63 ? Encoding.Unicode.GetString(b) : (object)Encoding.Latin1.GetString(b);
                    }
                default:
                    // Types real SQL Server accepts but this stub cannot read, such as xml,
                    // sql_variant or table-valued parameters, throw here, and the exception ends
                    // the whole connection in Run.
                    throw new InvalidDataException("unsupported parameter type 0x" + type.ToString("X2"));
            }
        }

        private int Int3() { int v = m_data[Pos] | (m_data[Pos + 1] << 8) | (m_data[Pos + 2] << 16); Pos += 3; return v; }

        private byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(m_data, Pos); Pos += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = Int();
                if (chunk == 0) break;
                ms.Write(m_data, Pos, chunk); Pos += chunk;
            }
            return ms.ToArray();
        }

        private static double Money(byte[] b)
        {
            long v = ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
            return (double)(v / 10000m);
        }

        private static string DateTime8(byte[] b)
        {
            int days = BitConverter.ToInt32(b, 0);
            uint ticks = BitConverter.ToUInt32(b, 4);
            return Values.DateText(new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0)));
        }

        private static string DateTime4(byte[] b)
        {
            return Values.DateText(new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2)));
        }
    }
}
