// Stands in for SQL Server (the till's local database): one client connection speaking TDS 7.4
// (PRELOGIN without encryption, LOGIN7 with a SQL login, SQL batches, RPC sp_executesql,
// transaction manager requests, attention), as System.Data.SqlClient sends them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStub
{
    public class TdsConnection
    {
        private const byte PT_BATCH = 1, PT_RPC = 3, PT_ATTENTION = 6, PT_TM = 14, PT_LOGIN7 = 16, PT_PRELOGIN = 18;
        private readonly Server m_server;
        private readonly TcpClient m_client;
        private readonly NetworkStream m_stream;
        private readonly int m_spid;
        private int m_packetSize = 4096;
        private Session m_session;

        public TdsConnection(Server server, TcpClient client)
        {
            m_server = server; m_client = client; m_stream = client.GetStream(); m_spid = server.NextSpid();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type, status;
                    byte[] msg = ReadMessage(out type, out status);
                    if (msg == null) break;
                    var w = new TdsWriter();
                    if (type == PT_PRELOGIN) { PreLogin(msg, w); Send(w); continue; }
                    if (type == PT_LOGIN7) { bool ok = Login(msg, w); Send(w); if (!ok) break; continue; }
                    if (m_session == null) break;
                    if ((status & 0x18) != 0) m_session.Reset();
                    switch (type)
                    {
                        case PT_BATCH:
                            {
                                int pos = SkipAllHeaders(msg);
                                string sql = Encoding.Unicode.GetString(msg, pos, msg.Length - pos);
                                Server.Log(m_spid + " BATCH " + sql);
                                m_session.ExecuteBatch(sql, null, w, false);
                                break;
                            }
                        case PT_RPC: Rpc(msg, w); break;
                        case PT_TM: TransactionRequest(msg, w); break;
                        case PT_ATTENTION: w.Done(TdsWriter.DONE_ATTN, 0, 0, TdsWriter.TOKEN_DONE); break;
                        default: w.Error(0, 16, "Unsupported TDS packet type " + type); w.Done(TdsWriter.DONE_ERROR, 0, 0, TdsWriter.TOKEN_DONE); break;
                    }
                    Send(w);
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception ex) { Console.Error.WriteLine("connection " + m_spid + ": " + ex); }
            finally
            {
                m_session?.Dispose();
                m_client.Close();
            }
        }

        #region packets
        private byte[] ReadMessage(out byte type, out byte status)
        {
            var ms = new MemoryStream();
            type = 0; status = 0;
            var header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadExact(header, 8)) return null;
                int length = (header[2] << 8) | header[3];
                var body = new byte[length - 8];
                if (!ReadExact(body, body.Length)) return null;
                if (first) { type = header[0]; status = header[1]; first = false; }
                ms.Write(body, 0, body.Length);
                if ((header[1] & 1) != 0) return ms.ToArray();
            }
        }

        private bool ReadExact(byte[] buf, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = m_stream.Read(buf, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        private void Send(TdsWriter w)
        {
            byte[] data = w.ToArray();
            int max = m_packetSize - 8, pos = 0;
            byte packetId = 1;
            do
            {
                int n = Math.Min(max, data.Length - pos);
                var packet = new byte[n + 8];
                packet[0] = 4;
                packet[1] = (byte)(pos + n >= data.Length ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8); packet[3] = (byte)(n + 8);
                packet[4] = (byte)(m_spid >> 8); packet[5] = (byte)m_spid;
                packet[6] = packetId++;
                Buffer.BlockCopy(data, pos, packet, 8, n);
                m_stream.Write(packet, 0, packet.Length);
                pos += n;
            } while (pos < data.Length);
        }

        private static int SkipAllHeaders(byte[] msg)
        {
            // TDS 7.2+: ALL_HEADERS starts with its total length (the transaction descriptor lives there).
            return msg.Length >= 4 ? BitConverter.ToInt32(msg, 0) : 0;
        }
        #endregion

        #region pre-login and login
        /// <summary>
        /// Ignores the client's pre-login options and always answers that encryption is not
        /// supported and MARS is off, so the session never switches to TLS; real SQL Server can
        /// negotiate encryption and MARS.
        /// </summary>
        private void PreLogin(byte[] msg, TdsWriter w)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off)
            var options = new List<(byte token, byte[] data)>
            {
                (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }),
                (1, new byte[] { 2 }),
                (2, new byte[] { 0 }),
                (3, new byte[] { 0, 0, 0, 0 }),
                (4, new byte[] { 0 }),
            };
            int offset = options.Count * 5 + 1;
            var head = new MemoryStream();
            var body = new MemoryStream();
            foreach (var o in options)
            {
                head.WriteByte(o.token);
                head.WriteByte((byte)(offset >> 8)); head.WriteByte((byte)offset);
                head.WriteByte((byte)(o.data.Length >> 8)); head.WriteByte((byte)o.data.Length);
                body.Write(o.data, 0, o.data.Length);
                offset += o.data.Length;
            }
            head.WriteByte(0xFF);
            w.Raw(head.ToArray());
            w.Raw(body.ToArray());
        }

        private static string LoginString(byte[] msg, int at)
        {
            int offset = BitConverter.ToUInt16(msg, at), length = BitConverter.ToUInt16(msg, at + 2);
            return Encoding.Unicode.GetString(msg, offset, length * 2);
        }

        /// <summary>
        /// Checks the login against the single user and password the server holds and ignores the
        /// TDS version the client asks for; real SQL Server checks its own logins and answers with
        /// the negotiated version.
        /// </summary>
        private bool Login(byte[] msg, TdsWriter w)
        {
            uint tdsVersion = BitConverter.ToUInt32(msg, 4);
            int packetSize = BitConverter.ToInt32(msg, 8);
            string user = LoginString(msg, 40);
            int pwOffset = BitConverter.ToUInt16(msg, 44), pwLength = BitConverter.ToUInt16(msg, 46);
            var pw = new byte[pwLength * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int b = msg[pwOffset + i] ^ 0xA5;
                pw[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            string database = LoginString(msg, 68);
            Server.Log(m_spid + string.Format(" LOGIN7 tds=0x{0:X8} packet={1} user={2} db={3}", tdsVersion, packetSize, user, database));

            if (user.Length == 0 || user != m_server.User || password != m_server.Password)
            {
                w.Error(18456, 14, "Login failed for user '" + user + "'.", 1);
                w.Done(TdsWriter.DONE_ERROR, 0, 0, TdsWriter.TOKEN_DONE);
                return false;
            }
            var session = new Session(m_server, m_spid);
            if (database.Length == 0) database = "master";
            if (!session.Use(database))
            {
                w.Error(4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.", 1);
                w.Error(18456, 14, "Login failed for user '" + user + "'.", 1);
                w.Done(TdsWriter.DONE_ERROR, 0, 0, TdsWriter.TOKEN_DONE);
                session.Dispose();
                return false;
            }
            m_session = session;
            if (packetSize >= 512 && packetSize <= 32767) m_packetSize = packetSize;
            w.EnvChange(1, session.Database, "master");
            w.EnvChangeBytes(7, TdsWriter.Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            w.LoginAck();
            w.EnvChange(4, m_packetSize.ToString(), "4096");
            w.Done(0, 0, 0, TdsWriter.TOKEN_DONE);
            return true;
        }
        #endregion

        #region RPC and transactions
        private void Rpc(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg, SkipAllHeaders(msg));
            while (r.Pos < msg.Length)
            {
                string proc;
                int nameLen = r.UShort();
                if (nameLen == 0xFFFF) proc = "#" + r.UShort();
                else proc = r.Chars(nameLen);
                r.UShort(); // option flags
                var parameters = new List<(string name, object value, byte status)>();
                while (r.Pos < msg.Length && msg[r.Pos] != 0x80 && msg[r.Pos] != 0xFF && msg[r.Pos] != 0xFE)
                {
                    string name = r.BVarChar();
                    byte status = r.Byte();
                    object value = r.TypedValue();
                    parameters.Add((name, value, status));
                }
                Server.Log(m_spid + " RPC " + proc + " " + string.Join(", ", parameters.ConvertAll(p => p.name + "=" + (p.value is DBNull ? "NULL" : Values.ToText(p.value) is string pv && pv.Length > 200 ? pv.Substring(0, 200) + "..." : p.value))));
                // Only sp_executesql runs here, by name or as ProcID 10; any other procedure,
                // including system procedures real SQL Server provides such as sp_prepare, gets
                // error 2812.
                if (proc == "#10" || proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    string sql = parameters.Count > 0 ? parameters[0].value as string : null;
                    var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    // Starts at index 2 because the statement and the parameter declaration list
                    // come first. The declarations are never parsed, so values keep the types the
                    // client sent, and output flags in the status byte are not acted on. Real SQL
                    // Server converts values to the declared types and returns output values.
                    for (int i = 2; i < parameters.Count; i++) values[parameters[i].name] = parameters[i].value;
                    m_session.ExecuteBatch(sql ?? "", values, w, true);
                }
                else
                {
                    w.Error(2812, 16, "Could not find stored procedure '" + proc + "'.");
                    w.Done(TdsWriter.DONE_ERROR, 0, 0, TdsWriter.TOKEN_DONEPROC);
                }
                if (r.Pos < msg.Length) r.Byte(); // batch separator
            }
        }

        private void TransactionRequest(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg, SkipAllHeaders(msg));
            int request = r.UShort();
            Server.Log(m_spid + " TM " + request);
            // Handles only begin, commit and rollback; other transaction manager requests that
            // real SQL Server accepts, such as save points or distributed enlistment, end in an
            // error here.
            switch (request)
            {
                case 5: m_session.BeginTransaction(w); break;
                case 7: m_session.CommitTransaction(w); break;
                case 8: m_session.RollbackTransaction(w); break;
                default: w.Error(0, 16, "Unsupported transaction manager request " + request); w.Done(TdsWriter.DONE_ERROR, 0, 0, TdsWriter.TOKEN_DONE); return;
            }
            w.Done(0, 0, 0, TdsWriter.TOKEN_DONE);
        }
        #endregion
    }
}
