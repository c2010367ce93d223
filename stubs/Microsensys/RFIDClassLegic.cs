// Stand-in for the Microsensys LEGIC reader SDK: the members of RFIDClassLegic that 001's MicrosensysLegic driver
// calls. The reader is simulated: CardInField holds the data of the segment (of SegmentType/SegmentStamp) of the
// card that lies on it (null: none); a test places it.
using System;

public class RFIDClassLegic
{
    public static byte[] CardInField { get; set; }

    private string m_port;

    public byte SegmentType { get; set; }
    public byte[] SegmentStamp { get; set; }

    /// <summary>Opens the reader on the port ("COMn"); false for any other name.</summary>
    public bool Initialize(string port)
    {
        m_port = port != null && port.StartsWith("COM") ? port : null;
        return m_port != null;
    }

    /// <summary>The first length bytes of the segment, or null when the reader is closed or no card lies on it.</summary>
    public byte[] ReadLegicCard(byte length)
    {
        byte[] card = CardInField;
        if (m_port == null || card == null)
            return null;
        byte[] data = new byte[Math.Min(length, card.Length)];
        Array.Copy(card, data, data.Length);
        return data;
    }

    public void Terminate() { m_port = null; }
}
