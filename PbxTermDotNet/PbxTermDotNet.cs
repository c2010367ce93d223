/*
 * Drives a payment terminal through the pbxTerm device handle using framed ASCII messages: most
 * public operations send one frame and wait for the matching reply, while Payment stays in a
 * receive loop until a completion message arrives. SendMessage builds each frame as STX, two-digit
 * command, two-digit message id, ten-byte cashpoint id, four-digit payload length, payload, ETX
 * and a big-endian CRC16, advancing the shared msgId; RecieveMessage parses the same layout back
 * into a Message. SendRecv pairs one send with one reply, answers CRC-bad replies with command 11,
 * retries on terminal error 104 and checks the message id and the expected reply command. Init
 * opens the handle the other calls use.
 */
using System;
using System.Text;

namespace PbxTermDotNet {
    public class PbxTermHighlevelDotNet : AbstractPbxTermHighlevel
    {
        // primitive transfer functions

        private const int Timeout = 100;              // in ms
        

        // protocoll internals

        static readonly byte[] ProtocollVersion = Encoding.ASCII.GetBytes("AT11"); // byte-data 'AT11'
        /// <summary>
        /// Copied into bytes 5 to 14 of every outgoing frame header.
        /// </summary>
        private readonly byte[] cashPointBytes;
 

        /// <summary>

        /// Check Protocoll for CRC algorithm
        /// 
        /// Initialisierungswert: 0x0000
        /// Generator-Polynom: 0x1021
        /// Xor-Wert zum Schluß: 0xFFFF
        /// 
        /// 
        /// Hilfreiche Webseiten zum Thema CRC:
        /// http://de.wikipedia.org/wiki/Zyklische_Redundanzpr%C3%BCfung
        /// http://www.oose.de/fileadmin/oose/content/pdf/Workshops/Vortragsausarbeitungen/OOP_2003/Vortrag_CRC16.pdf
        /// http://www1.cs.columbia.edu/~library/TR-repository/reports/reports-2003/cucs-018-03.pdf
        /// </summary>

        private const ushort InitialValue   = 0;
        private const ushort ModeCcittPolynomial = 0x1021; // 4129 == 0x1021
        private const ushort FinalXorValue  = 0xFFFF;
        
        



        /// <summary>
        /// Set by CancelPayment and polled inside the Payment receive loop, so a cancel only takes
        /// effect when Payment next receives a valid message.
        /// </summary>
        private int cancelPayment = 0;
        /// <summary>
        /// Id of the most recently sent frame; SendRecv expects the reply to carry the same id.
        /// </summary>
        private int msgId = 0;

        /// <summary>
        /// cashpointId is encoded once here; SendMessage copies exactly 10 of its bytes, so a
        /// shorter id makes every send throw.
        /// </summary>
        public PbxTermHighlevelDotNet(string serialNumber, string cashpointId) : base(serialNumber, cashpointId, ".net") 
        {
            cashPointBytes = Encoding.ASCII.GetBytes(cashpointId);
        }
        

        /// <summary>
        /// Frees any handle left open, reopens the device and sends command 1 with the protocol
        /// version, expecting reply 52... expecting reply 51.
        /// </summary>
        public override PbxErrorCode Init() {
            if(IsPbxTermAvailable)
                Free();

            Log("Init(serialNr={0}, cashpointId={1})", serialNumber, cashpointId);

            pbxTerm = PbxTerm.Open(serialNumber);
            // Any later call that checks IsPbxTermAvailable or pbxTerm then fails with
            // PBX_ERRNO_LIBUSB_ERROR.
            if(pbxTerm == null) { // library returns null if no device found
                Log("Could not open '{0}'", serialNumber);
                return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;
            }

            PbxErrorCode result = SendRecv(1, 51, ProtocollVersion, true);
             Log("Init-Result: {0}", result);
            
            return result;
        }

        /// <summary>
        /// Sends command 2 with no payload and expects reply 52.
        /// </summary>
        public override PbxErrorCode Open() {
            if(!IsPbxTermAvailable) return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;

            Log("Open()", serialNumber, cashpointId);

            PbxErrorCode result = SendRecv(2, 52, null, true);

            Log("Open-Result: {0}", result);

            return result; 
        }
        /// <summary>
        /// Only closes the handle; no frame is sent to the terminal.
        /// </summary>
        public override PbxErrorCode Free() {
            if(!IsPbxTermAvailable)
                return PbxErrorCode.PBX_SUCCESS;

            Log("Free()");

            pbxTerm.Close();

            Log("Free-Result: {0}", PbxErrorCode.PBX_SUCCESS);

            return PbxErrorCode.PBX_SUCCESS;
        }

        /// <summary>
        /// Sends command 8 and expects reply 58.
        /// </summary>
        public override PbxErrorCode DailyCloseing() {
            if(!IsPbxTermAvailable) return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;

            Log("DailyClosing()");

            PbxErrorCode result = SendRecv(8, 58, null, true);

            Log("DailyClosing-Result: {0}", result);

            return result;
        }

        /// <summary>
        /// Sends command 3 and expects reply 53.
        /// </summary>
        public override PbxErrorCode Close() {
            if(!IsPbxTermAvailable) return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;

            Log("Close()");

            PbxErrorCode result = SendRecv(3, 53, null, true);

            Log("Close-Result: {0}", result);

            return result;
        }

        /// <summary>
        /// local selects command 4 with reply 54, otherwise command 5 with reply 55.
        /// </summary>
        public override PbxErrorCode Diagnose(bool local) {
            if(!IsPbxTermAvailable) return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;

            Log("Diagnose(local={0})", local);

            PbxErrorCode result = local ?
                SendRecv(4, 54, null, true) :
                SendRecv(5, 55, null, true);

            Log("Diagnose-Result: {0}", result);



            return result;
        }

        /// <summary>
        /// Unlike the other commands, this does not use SendRecv: after sending command 6 it keeps
        /// reading until a message with command 56 arrives, whose payload becomes
        /// LastTransactionId.
        /// </summary>
        public override PbxErrorCode Payment(uint cents, String transactionNumber, int timeout) {
            // Cleared first so a failed or cancelled payment never leaves the id of an earlier
            // one.
            LastTransactionId = "";

            if(!IsPbxTermAvailable) return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;

            // The timeout is sent as two digits, hence 1..99 seconds.
            if(timeout < 1 || timeout > 99)
                throw new ArgumentException("timeout out of range (1..99)");

            cancelPayment = 0;


            Log("Payment(Cents={0},Nr={1},Timeout={2})", cents, transactionNumber, timeout);

            // PadLeft never truncates, so a number longer than 10 characters makes the payload
            // longer.
            string transactionNumberPadd = transactionNumber.PadLeft(10, '0');

            // For example cents 1234, number "42" and timeout 30 give "0000001234" + "0000000042"
            // + "30", a 22-character payload.
            string payload = String.Format("{0:0000000000}{1}{2:00}", cents, transactionNumberPadd, timeout);
            SendMessage(6, Encoding.ASCII.GetBytes(payload));
            if(pbxTerm.PointerIsZero)
                return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;

            bool again = true;
            bool ok = false;
            Message m;
            // Silence is waited out until the payment timeout given to the terminal has passed.
            DateTime end = DateTime.Now.AddSeconds(timeout);
            while(again) {
                // A receive timeout is retried while the payment deadline has not passed; after
                // it, the timeout is returned as the result.
                var recvResult = RecieveMessage(out m);
                if(recvResult == PbxErrorCode.PBX_ERRNO_TIMEOUT && DateTime.Now < end)
                    continue;
                if(recvResult != PbxErrorCode.PBX_SUCCESS)
                    return recvResult;
                Log("Read: {0}", m);

                if(!m.CrcOk) // resend
                    SendMessage(11, null); // Negative Acknowledge
                else {

                    // The cancel frame carries the padded transaction number as payload.
                    if(cancelPayment != 0) {
                        Log("Trying to cancel payment");
                        SendMessage(7, Encoding.ASCII.GetBytes(transactionNumberPadd));
                        cancelPayment = 0;
                    }

                    // Any command other than 50 or 56 ends the loop without setting ok.
                    again = (m.commandId == 50); // 50=default message, there could be further 50er messages telling the user what to do

                    if(m.commandId == 56) {

                        LastTransactionId = m.payload;
                        ok = true;
                        break;
                    }

                }
            }

            // ok is set only by command 56, so every other ending is reported as a timeout.
            PbxErrorCode result = ok ? PbxErrorCode.PBX_SUCCESS : PbxErrorCode.PBX_ERRNO_TIMEOUT;

            Log("Payment-Result: {0}", result);


            return result;
        }

        /// <summary>
        /// Only raises the flag; it can be called while Payment is blocked in its loop.
        /// </summary>
        public override void CancelPayment() {
            Log("CancelPayment issued");
            cancelPayment = 1;
        }





        // internals
        PbxErrorCode SendRecv(int command, int expectedResultCommand, byte[] payload, bool allowResend ) {
            if(pbxTerm == null || pbxTerm.PointerIsZero) {
                Log("pbxTerm is null");

                return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;
            }

            SendMessage(command, payload);

            bool again = true;
            int maxTries = 10;
            Message m = new Message();
            // Reads up to 10 replies, answering each one whose CRC does not match with a negative
            // acknowledge so the terminal resends.
            while(again && maxTries-- > 0) {
                var result = RecieveMessage(out m);
                if(result != PbxErrorCode.PBX_SUCCESS) {
                    return result;
                }
                Log("Read: {0}", m);
                again = !m.CrcOk;
                if(again) {
                    Log("Retry because of CRC Error");
                    SendMessage(11, null); // Negative Acknowledge
                }
            }
            if(again) {
                Log("Aborting because of CRC Error");
                return PbxErrorCode.PBX_ERRNO_CRC_MISMATCH;
            }

            
            // The first three payload characters carry the terminal error number; a shorter or
            // non-numeric payload leaves error at 0, which ends as PBX_ERRNO_UNKNOWN_ERROR.
            if(m.commandId == 99) { // normally errors are within payload, if not its a weird error
                int error = 0;
                if(m.payload.Length >= 3)
                    int.TryParse(m.payload.Substring(0, 3), out error);

                Log("Error: {0}", m.payload);

                if(error == 103) {
                    return PbxErrorCode.PBX_ERRNO_WRONG_STATUS; // If a 99er message with 103 arrives, the SB is not in the necessary status to execute the request. Resend is not required.
                }
                if(error == 104) {
                    // Nested retries are made with allowResend false, so another 104 inside them
                    // returns CRC_MISMATCH instead of recursing further.
                    if(!allowResend) {
                        return PbxErrorCode.PBX_ERRNO_CRC_MISMATCH;
                    }
                    // 104 = CRC error, try again.
                    maxTries = 10;
                    // Each retry sends a fresh frame with a new msgId; up to 10 attempts, and only
                    // a non-CRC result stops early.
                    while(maxTries-- > 0) {
                        var result = SendRecv(command, expectedResultCommand, payload, false);
                        if(result != PbxErrorCode.PBX_ERRNO_CRC_MISMATCH) {
                            return result;
                        }
                    }
                }
                
                // else unknown error
                return PbxErrorCode.PBX_ERRNO_UNKNOWN_ERROR;
            }


            // Replies left over from earlier exchanges are drained here until one carries the
            // current id.
            if(m.messageId != msgId) { // check message id
                Log("MsgId Missmatch: got {0}, expected {1}", m.messageId, msgId);
                Log("Trying to fix this...");

                while(m.messageId != msgId) { // try to fix, by reading until we get the right message id
                    var result = RecieveMessage(out m);
                    if(result != PbxErrorCode.PBX_SUCCESS) {
                        return result;
                    }
                    Log("Read {0}", m);

                    if(m.messageId == msgId) {
                        Log("Looking good again, re-sending");
                        // The request is sent again with a new msgId, and its reply is what gets
                        // checked.
                        return SendRecv(command, expectedResultCommand, payload, true); // everything is fine from here, lets send again
                    }
                }
            }


            // A valid reply with a different command is reported as PBX_ERRNO_MSG_ID_MISMATCH.
            if(m.commandId != expectedResultCommand) { // check expected result
                Log("CommandId Missmatch: got {0}, expected {1}", m.commandId, expectedResultCommand);
                return PbxErrorCode.PBX_ERRNO_MSG_ID_MISMATCH;
            }



            // base case
            if(m.commandId == expectedResultCommand) {

                return PbxErrorCode.PBX_SUCCESS;
            }

            Log("ToBeImplemented");
            return PbxErrorCode.PBX_ERRNO_UNKNOWN_ERROR;
        }

        /// <summary>
        /// Fills message even on failure, with empty strings, so callers never see null payload or
        /// cashpointId.
        /// </summary>
        PbxErrorCode RecieveMessage(out Message message)
        {
            LastTerminalErrorNumber = 0;
            message = new Message();
            message.payload = "";
            message.cashpointId = "";

            byte[] bufOne             = new byte[1];
            byte[] bufHead            = new byte[18];
            byte[] bufBodyMaxExpected = new byte[1000];
            

            // Read for 2 (SOT)
            int maxTries = 50;
            int tries = 50;
            // Two separate budgets: tries counts idle reads with no data and gives a timeout,
            // maxTries counts non-STX bytes and gives SOT_MISSING; 50 idle reads at 100 ms is
            // about 5 seconds.
            while(bufOne[0] != 2 && maxTries > 0 && tries >0) {
                int result = pbxTerm.ReceiveData(bufOne, 1, Timeout);

                if(result == 0 && bufOne[0] == 0) { // timeouted with no data
                    tries--;
                    
                    continue;
                }
                if(result < 0) {
                    return PbxErrorCode.PBX_ERRNO_LIBUSB_ERROR;
                }
                if(bufOne[0] != 2) {
                    Log("Skipped spurious byte ({0}) instead of (2/STX)", bufOne[0]);
                    maxTries--;
                }
            }
            if(tries <= 0) {
                Log("Timeout while looking for 2/STX");
                return PbxErrorCode.PBX_ERRNO_TIMEOUT;
            }
            if(maxTries <= 0) {
                Log("To many spurious bytes while looking for 2/STX");
                return PbxErrorCode.PBX_ERRNO_SOT_MISSING;
            }
            // The header is command (2), message id (2), cashpoint id (10) and payload length (4),
            // all ASCII.
            pbxTerm.ReceiveData(bufHead, 18, Timeout);

            string head = Encoding.ASCII.GetString(bufHead);

            message.commandId = ExtractInt(head, 0, 2);
            message.messageId = ExtractInt(head, 2, 2);
            message.cashpointId = head.Substring(4, 10);
            message.len = ExtractInt(head, 14, 4);

            // For example len 22 reads 25 more bytes; a negative length or more than 1000 bytes is
            // rejected before reading.
            int toRead = message.len + 3; // PAYLOAD +ETX + CRC (2)
            if(message.len < 0 || toRead > bufBodyMaxExpected.Length) {
                Log("Invalid payload length ({0}) in message header", message.len);
                return PbxErrorCode.PBX_ERRNO_BUFFER_EXCEEDED;
            }
            pbxTerm.ReceiveData(bufBodyMaxExpected, toRead, Timeout);

            // The frame is rebuilt with its STX so the CRC can be computed on the same layout
            // SendMessage uses.
            byte[] data = new byte[bufOne.Length + bufHead.Length + toRead];
            data[0] = 2;
            Array.Copy(bufHead, 0, data, 1, bufHead.Length);
            Array.Copy(bufBodyMaxExpected, 0, data, 1 + bufHead.Length, toRead);

            // The two last bytes hold the received CRC, high byte first.
            message.crc = data[data.Length - 2] * 256u;
            message.crc += data[data.Length - 1];
            // Passing the ETX index limits the CRC to header and payload, matching SendMessage.
            message.crcCalculated = Crc16Ccit(data, (ushort)(data.Length - 3));
            message.payload = Encoding.ASCII.GetString(bufBodyMaxExpected, 0, toRead - 3);

            // Error replies also store their error number for callers through
            // LastTerminalErrorNumber.
            if(message.commandId == 99 && message.payload.Length >= 3) {
                LastTerminalErrorNumber = ExtractInt(message.payload, 0, 3);
            }

            




            return PbxErrorCode.PBX_SUCCESS;
        }

        /// <summary>
        /// Returns 0 when the field is not a number, so malformed headers yield command or id 0
        /// rather than an exception.
        /// </summary>
        static int ExtractInt(string s, int index, int len)
        {
            int res;
            int.TryParse(s.Substring(index, len), out res);
            return res;
        }

        /// <summary>
        /// Returns whatever SendData returns; callers here ignore it.
        /// </summary>
        int SendMessage(int commandId, byte[] payload)
        {
            // Cycles 1 to 99: 0 and 99 both become 1, 98 becomes 99, so the id always fits two
            // digits.
            msgId = (msgId % 99) + 1;

            // default if payload null
            payload = payload ?? new byte[0];

            // 22 fixed bytes: STX, 18 header bytes, ETX and two CRC bytes; the Init payload "AT11"
            // gives a 26-byte frame.
            byte[] data = new byte[22 + payload.Length];
            data[0] = 2;
            // Digit throws for commandId above 99.
            data[1] = Digit(commandId / 10); // MSB First!
            data[2] = Digit(commandId % 10); // MSB First!
            data[3] = Digit(msgId / 10); // MSB First!
            data[4] = Digit(msgId % 10); // MSB
            
            Array.Copy(cashPointBytes, 0, data, 5, 10);

            // Length is written as four decimal digits, e.g. 22 becomes "0022".
            data[15] = Digit((payload.Length / 1000) % 10); // MSB
            data[16] = Digit((payload.Length /  100) % 10);
            data[17] = Digit((payload.Length / 10) % 10);
            data[18] = Digit((payload.Length / 1) % 10); // LSB
            Array.Copy(payload, 0, data, 19, payload.Length);
            int etxPos = payload.Length + 19;
            data[etxPos] = 3;
            // Covers bytes 1 to etxPos-1, i.e. header and payload without STX or ETX.
            ushort crc = Crc16Ccit(data, (ushort)(etxPos));
            data[etxPos + 1] = (byte)(crc / 256);
            data[etxPos + 2] = (byte)(crc % 256);

            if(PbxLog.WriteLog != null)
                Log("Sending: {0}", Escape(data));

            return pbxTerm.SendData(data, data.Length, Timeout);
        }

        /// <summary>
        /// Used for the send log: control and non-ASCII bytes and the final three bytes (ETX and
        /// CRC) are shown as hex.
        /// </summary>
        string Escape(byte[] buffer) {
            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < buffer.Length; i++) {
                byte c = buffer[i];
                if(c < 32 || c > 126 || i >= buffer.Length - 3)
                    sb.AppendFormat("[0x{0:X2}]", c);
                else
                    sb.Append((char)c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Maps 0..9 to the ASCII digits '0'..'9'.
        /// </summary>
        byte Digit(int i)
        {
            if(i > 9 || i < 0)
                throw new ArgumentException("i out of range");
            return (byte)('0' + i);
        }

        /// <summary>
        /// Calculates the CRC16 value of the specified stream.
        /// NOTE: Stream is not terminated with a sentinel character.
        /// </summary>
        /// <param name="data">Binary read stream to calculate CRC value from.</param>
        /// <param name="len">Length of valid data in stream. Stream could be larger.</param>
        /// <returns>USHORT CRC16 value of all data until "len" bytes are processed.</returns>
        ushort Crc16Ccit(byte[] data, ushort len)
        {
	        ushort crc  = InitialValue;
	        ushort pos  = 0;
	
	        // Starting at 1 skips the STX byte; len is exclusive, so the ETX at index len is also
	        // left out.
	        for (pos = 1; pos < len; pos++)
	        {
                byte temp = data[pos];
                for (ushort j = 0; j < 8; j++)
                {
                    // Bits are taken most significant first; when the top CRC bit differs from the
                    // input bit, the shifted CRC is xored with the polynomial.
                    byte bit = (byte)((temp >> (7 - j)) & 1);
                    byte c15 = (byte)((crc >> 15) & 1);
                    crc <<= 1;
            
                    if (Convert.ToBoolean(c15 ^ bit))
                      crc ^= ModeCcittPolynomial;
                }
	        }
	        // With initial value 0, zero input bytes give 0xFFFF.
	        crc ^= FinalXorValue;
	
	        return crc;
        }


    }


    /// <summary>
    /// A parsed frame; crc is the received value, crcCalculated the one recomputed over the
    /// received bytes.
    /// </summary>
    internal struct Message {
        public int commandId;
        public int messageId;
        public uint crc;
        public uint crcCalculated;
        public int len;
        public string payload;
        public string cashpointId;

        public bool CrcOk { get {
            return crc == crcCalculated;
        } }

        public override string ToString()
        {
            return string.Format("CMD={0};MSG={1};CP={3};CRC={4};PAYLOAD=\"{2}\"", commandId, messageId, payload, cashpointId, CrcOk ? "OK" : "WRONG");
        }
    }


    /// <summary>
    /// Success is 0 and every error is a distinct negative value.
    /// </summary>
    public enum PbxErrorCode {
        PBX_SUCCESS = 0,

        PBX_ERRNO_NULLPOINTER = -65534,
        PBX_ERRNO_UNKNOWN_ERROR = -65533,
        PBX_ERRNO_LIBUSB_ERROR = -65532,
        PBX_ERRNO_BUFFER_EXCEEDED = -65531,
        PBX_ERRNO_SOT_MISSING = -65530,
        PBX_ERRNO_EOT_MISSING = -65529,
        PBX_ERRNO_CRC_MISMATCH = -65528,
        PBX_ERRNO_WRONG_STATUS = -65527,
        PBX_ERRNO_MSG_ID_MISMATCH = -65526,
        PBX_ERRNO_WRONG_PARAM = -65525,
        PBX_ERRNO_TIMEOUT = -65524,
        PBX_ERRNO_PAYMENT_ERROR = -65523,
        PBX_ERRNO_TERMINAL_ERROR = -65522, 
    }
    

}
