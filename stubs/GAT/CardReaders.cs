// Stand-in for the GAT card reader SDK: the writer classes and members that 001's GatWriter calls. The reader is
// simulated: StandIn.Card is the card that lies on it (null: none), with its member number and two cash segments.
using System;
using GAT.Cards;

namespace GAT.CardReaders
{
    /// <summary>The card on the simulated reader; a test places it.</summary>
    public static class StandIn
    {
        public static Card Card { get; set; }
    }

    public class Card
    {
        public string MemberNumber { get; set; }
        public decimal[] Cash { get; } = new decimal[2];
    }

    public static class CardReadersHelper
    {
        public enum CashSegments { CashSegm1, CashSegm2 }
    }

    public interface ICardReader
    {
        bool OpenDevice(bool exclusive);
        void CloseDevice();
        object GetDeviceInfo();
        void SetBeepOn();
        void SetBeepOff();
        void SetGreenLEDOn();
        void SetGreenLEDOff();
        void SetRedLEDOn();
        void SetRedLEDOff();
        string GetCardMemberNumber(bool fromAccessSegment);
        decimal GetCashAmount(CardReadersHelper.CashSegments segment);
        bool WriteCashAmount(CardReadersHelper.CashSegments segment, decimal amount);
    }

    public class GATWriterBase : ICardReader
    {
        private readonly string m_model;
        private bool m_open;

        protected GATWriterBase(string model) { m_model = model; }

        public string MasterKey { get; set; }
        /// <summary>LED and beeper state, as the reader shows it.</summary>
        public string Signal { get; private set; } = "";

        public bool OpenDevice(bool exclusive) { m_open = true; return true; }
        public void CloseDevice() { m_open = false; }
        public object GetDeviceInfo() { return m_open ? m_model : null; }
        public void SetBeepOn() { Signal = "beep"; }
        public void SetBeepOff() { Signal = ""; }
        public void SetGreenLEDOn() { Signal = "green"; }
        public void SetGreenLEDOff() { Signal = ""; }
        public void SetRedLEDOn() { Signal = "red"; }
        public void SetRedLEDOff() { Signal = ""; }

        public string GetCardMemberNumber(bool fromAccessSegment)
        {
            return m_open && StandIn.Card != null ? StandIn.Card.MemberNumber : "";
        }

        public decimal GetCashAmount(CardReadersHelper.CashSegments segment)
        {
            return m_open && StandIn.Card != null ? StandIn.Card.Cash[(int)segment] : -1;
        }

        public bool WriteCashAmount(CardReadersHelper.CashSegments segment, decimal amount)
        {
            if (!m_open || StandIn.Card == null || amount < 0)
                return false;
            StandIn.Card.Cash[(int)segment] = amount;
            return true;
        }
    }

    public class GATWriter5200 : GATWriterBase
    {
        public GATWriter5200(int port, int baud) : base("GAT Writer 5200 COM" + port) { }
    }

    public class GATWriter5250 : GATWriterBase
    {
        public GATWriter5250() : base("GAT Writer 5250") { }
    }

    public class GATWriter6000F : GATWriterBase
    {
        public GATWriter6000F() : base("GAT Writer 6000 F") { }
    }

    public class GATWriter5300 : GATWriterBase
    {
        public GATWriter5300() : base("GAT Writer 5300") { }

        public string GetCardMemberNumberAdvant() { return GetCardMemberNumber(true); }
        public CASHInfo GetCashInfoAdvant(CardReadersHelper.CashSegments segment) { return new CASHInfo { Amount = GetCashAmount(segment) }; }
        public bool WriteCashAmountAdvant(CardReadersHelper.CashSegments segment, decimal amount) { return WriteCashAmount(segment, amount); }
    }
}

namespace GAT.Cards
{
    public class CASHInfo
    {
        public decimal Amount { get; set; }
    }
}
