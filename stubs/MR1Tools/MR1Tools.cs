// Stand-in for the MR1Tools reader library: the members of CMR1Class that 001's kaufmann driver calls. The reader
// is simulated: StandIn.Card is the card in its field (null: none), a 4-byte UID and a stored value in cents.
// Data bytes as the driver uses them: 0..3 UID; after READ_MEMORY 4..7 the value (byte 4 lowest); for
// WRITE_DEBIT_MEMORY byte 4 is the direction (0 debit, 1 credit) and 5..8 the amount (byte 5 lowest).
using System;

namespace MR1Tools
{
    /// <summary>The card in the simulated reader's field; a test places it.</summary>
    public static class StandIn
    {
        public static Card Card { get; set; }
    }

    public class Card
    {
        public byte[] Uid { get; set; } = new byte[4];
        public int Value { get; set; }
    }

    public enum APDUInstructions : short
    {
        READ_UID4 = 0x10,
        READ_MEMORY = 0x20,
        WRITE_DEBIT_MEMORY = 0x30,
    }

    public class CMR1Class
    {
        private const int NO_CARD = 1;
        private const int WRONG_CARD = 2;
        private const int NOT_ENOUGH_VALUE = 3;
        private const int PORT_CLOSED = 4;
        private readonly byte[] m_data = new byte[16];
        private string m_port = "0";

        public short F { get; set; }
        public string PortProperties { get; set; }
        public string PortInUse => m_port;

        public void PortOpen(string port) { m_port = port; }
        public void PortClose() { m_port = "0"; }

        public int GetDataByte(int index) { return m_data[index]; }
        public void SetDataByte(int value, int index) { m_data[index] = (byte)value; }

        /// <summary>Runs the function F on the card in the field; 0 is success.</summary>
        public int Transceive()
        {
            if (m_port == "0")
                return PORT_CLOSED;
            Card card = StandIn.Card;
            if (card == null)
                return NO_CARD;
            switch ((APDUInstructions)F)
            {
                case APDUInstructions.READ_UID4:
                    Array.Copy(card.Uid, m_data, 4);
                    return 0;
                case APDUInstructions.READ_MEMORY:
                    Array.Copy(card.Uid, m_data, 4);
                    Array.Copy(BitConverter.GetBytes(card.Value), 0, m_data, 4, 4);
                    return 0;
                case APDUInstructions.WRITE_DEBIT_MEMORY:
                    for (int i = 0; i < 4; i++)
                        if (m_data[i] != card.Uid[i])
                            return WRONG_CARD;
                    int amount = BitConverter.ToInt32(m_data, 5);
                    if (m_data[4] == 0 && amount > card.Value)
                        return NOT_ENOUGH_VALUE;
                    card.Value += m_data[4] == 0 ? -amount : amount;
                    return 0;
            }
            return WRONG_CARD;
        }
    }
}
