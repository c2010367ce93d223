using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using completeConnect.Common;
using completeConnect.Internal.Common;

namespace completeConnect.Kassensystem.Windows
{
    /// <summary>
    /// Client of the card terminal connector (completeConnect), reached over TCP at host and port (empty: 003's
    /// CommonConstants, 127.0.0.1:20007). Every message is a frame: the type as a 4-byte big-endian number, the
    /// length of the body as another, then the body, XML written by 003's Serializer in UTF-8.
    /// To the connector: a transaction as its TransactionType with the TransactionData (whose Type the XML leaves
    /// out), an abort or closing of the terminal connection as TransactionTypeInternal with an empty body.
    /// From the connector: IntermediateStatus frames (type STATUS) while the transaction runs, then the answer
    /// (type RESULT): a TransactionResult, or a ConnectActionInfo for abort and close.
    /// </summary>
    public class completeConnectApi
    {
        public const int RESULT = 0;
        public const int STATUS = 1;

        private readonly string m_host;
        private readonly int m_port;
        private TcpClient m_client;
        private NetworkStream m_stream;

        public completeConnectApi(string host, string port)
        {
            m_host = string.IsNullOrEmpty(host) ? CommonConstants.HOST_NAME : host;
            m_port = string.IsNullOrEmpty(port) ? CommonConstants.HOST_PORT : Convert.ToInt32(port);
        }

        /// <summary>
        /// Zwischenstand der laufenden Transaktion (Anzeige des Terminals).
        /// </summary>
        public event EventHandler<IntermediateStatusChangedEventArgs> IntermediateStatusChanged;

        /// <summary>
        /// Sends the transaction and waits for its result; the status messages on the way are raised as
        /// IntermediateStatusChanged. The connection stays open for the next transaction.
        /// </summary>
        public async Task<TransactionResult> DoTransaction(TransactionData transactionData)
        {
            if (m_client == null || !m_client.Connected)
            {
                m_client = new TcpClient();
                await m_client.ConnectAsync(m_host, m_port);
                m_stream = m_client.GetStream();
            }
            TransactionData2Serialize data = new TransactionData2Serialize(transactionData) { Type = transactionData.Type };
            await WriteFrame(m_stream, (int)transactionData.Type, Serializer.Serialize(data));
            while (true)
            {
                Tuple<int, string> frame = await ReadFrame(m_stream);
                if (frame.Item1 == RESULT)
                    return (TransactionResult)Serializer.Deserialize(typeof(TransactionResult), frame.Item2);
                IntermediateStatus status = (IntermediateStatus)Serializer.Deserialize(typeof(IntermediateStatus), frame.Item2);
                IntermediateStatusChanged?.Invoke(this, new IntermediateStatusChangedEventArgs(status));
            }
        }

        /// <summary>
        /// Tells the connector over a connection of its own to abort the running transaction.
        /// </summary>
        public ConnectActionInfo AbortTransaction()
        {
            using (TcpClient client = new TcpClient())
            {
                client.Connect(m_host, m_port);
                NetworkStream stream = client.GetStream();
                WriteFrame(stream, (int)TransactionTypeInternal.Abort, string.Empty).GetAwaiter().GetResult();
                return (ConnectActionInfo)Serializer.Deserialize(typeof(ConnectActionInfo), ReadFrame(stream).GetAwaiter().GetResult().Item2);
            }
        }

        /// <summary>
        /// Lets the connector close its connection to the terminal, then closes the connection to the connector.
        /// Without a connection there is nothing to close, and the answer is null.
        /// </summary>
        public async Task<ConnectActionInfo> closeConnection2Terminal()
        {
            if (m_client == null)
                return null;
            try
            {
                await WriteFrame(m_stream, (int)TransactionTypeInternal.CloseConnection, string.Empty);
                return (ConnectActionInfo)Serializer.Deserialize(typeof(ConnectActionInfo), (await ReadFrame(m_stream)).Item2);
            }
            finally
            {
                m_client.Close();
                m_client = null;
            }
        }

        private static async Task WriteFrame(Stream stream, int type, string body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body);
            byte[] frame = new byte[8 + data.Length];
            WriteInt(frame, 0, type);
            WriteInt(frame, 4, data.Length);
            data.CopyTo(frame, 8);
            await stream.WriteAsync(frame, 0, frame.Length);
        }

        private static async Task<Tuple<int, string>> ReadFrame(Stream stream)
        {
            byte[] header = await ReadExactly(stream, 8);
            int type = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
            int length = (header[4] << 24) | (header[5] << 16) | (header[6] << 8) | header[7];
            return Tuple.Create(type, Encoding.UTF8.GetString(await ReadExactly(stream, length)));
        }

        private static async Task<byte[]> ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = await stream.ReadAsync(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("Verbindung zum Terminal-Connector beendet");
                read += n;
            }
            return buffer;
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }

    public class IntermediateStatusChangedEventArgs : EventArgs
    {
        public IntermediateStatusChangedEventArgs(IntermediateStatus CurrentStatus)
        {
            this.CurrentStatus = CurrentStatus;
        }

        public IntermediateStatus CurrentStatus { get; }
    }
}
