/*
 * Emulates a card terminal connector over TCP for the tests. One background thread accepts
 * connections and starts a thread for each, which reads frames and writes answers until the peer
 * closes. Every frame, in both directions, is a 4-byte big-endian type code, a 4-byte big-endian
 * body length and a UTF-8 body; Write builds it, and ReadInt and Read take it apart. The
 * connection threads share Answer and Requests, so a test sets Answer before the control sends its
 * first transaction and reads Requests afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using completeConnect.Common;
using completeConnect.Internal.Common;
using completeConnect.Kassensystem.Windows;

namespace Kassa.Tests
{
    /// <summary>
    /// Test helper: plays the card terminal connector (and its terminal) for 001's completeConnectApi on
    /// 127.0.0.1:port. Each transaction frame gets one IntermediateStatus ("Karte einstecken") and then the
    /// TransactionResult that Answer makes of the transaction type and data; abort and close get a
    /// successful ConnectActionInfo. Requests lists the transaction types received.
    /// </summary>
    internal sealed class CardsAndKeysConnector : IDisposable
    {
        private readonly TcpListener m_listener;

        /// <summary>
        /// Invoked on the connection's thread. If it is null when a transaction frame arrives, the
        /// call throws and the catch in Serve ends that connection.
        /// </summary>
        public Func<TransactionType, TransactionData, TransactionResult> Answer { get; set; }
        /// <summary>
        /// Appended to under a lock on the list itself, because each connection runs on its own
        /// thread.
        /// </summary>
        public List<int> Requests { get; } = new List<int>();

        public CardsAndKeysConnector(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    // Blocks until a client connects. Once Dispose stops the listener, this throws
                    // SocketException, which ends the loop.
                    TcpClient client = m_listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // listener stopped
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        int type = ReadInt(stream);
                        string body = Encoding.UTF8.GetString(Read(stream, ReadInt(stream)));
                        lock (Requests)
                            Requests.Add(type);
                        // Codes from MaxTransactionTyp up are actions, not transactions. They get
                        // a single RESULT frame and no status frame, and their body is never
                        // deserialized.
                        if (type >= (int)TransactionTypeInternal.MaxTransactionTyp)
                        {
                            Write(stream, completeConnectApi.RESULT, Serializer.Serialize(new ConnectActionInfo { Success = true, Message = "OK" }));
                            continue;
                        }
                        var data = (TransactionData)Serializer.Deserialize(typeof(TransactionData2Serialize), body);
                        // The status frame always goes out before the result, so the client sees
                        // the prompt before the outcome.
                        Write(stream, completeConnectApi.STATUS, Serializer.Serialize(new IntermediateStatus { Status = 1, Message = "Karte einstecken" }));
                        Write(stream, completeConnectApi.RESULT, Serializer.Serialize(Answer((TransactionType)type, data)));
                    }
                }
                catch (Exception)
                {
                    // the client closed the connection
                }
            }
        }

        private static byte[] Read(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                // A read can return fewer bytes than asked, so it repeats. A return of 0 means the
                // peer closed, and the EndOfStreamException ends the loop in Serve.
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new System.IO.EndOfStreamException();
                read += n;
            }
            return buffer;
        }

        private static int ReadInt(NetworkStream stream)
        {
            byte[] b = Read(stream, 4);
            // Big-endian: bytes 00 00 01 02 give 258, the same order Write uses for the type and
            // the length.
            return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
        }

        private static void Write(NetworkStream stream, int type, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            var frame = new List<byte> { (byte)(type >> 24), (byte)(type >> 16), (byte)(type >> 8), (byte)type };
            frame.AddRange(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
            frame.AddRange(data);
            stream.Write(frame.ToArray(), 0, frame.Count);
        }

        public void Dispose()
        {
            // Only new connections are refused; connections already accepted keep being served
            // until their client closes.
            m_listener.Stop();
        }
    }
}
