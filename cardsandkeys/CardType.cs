/*
 * Declares two enumerations. CardType is a one-byte code for each card or payment source, and
 * TransactionState is an int-backed status for a transaction; neither carries any behaviour of its
 * own.
 */
namespace cardsandkeys
{
    public enum CardType : byte
    {
        file = 0x00,
        com = 0x01,
        mifare = 0x02,
        gantner = 0x03,
        asco = 0x04,
        legic = 0x05,
        manual = 0x06,
        quick = 0x07,
        braincon = 0x08,
        mifaresection = 0x09,
        omnikey = 0x0A,
        kaufmann = 0x0B,
        interflex = 0x0C,
        diva = 0x0D,
        barcodescanner = 0x0E,
        mprotocol = 0x0F,
        gatwriter = 0x10,
        kt2 = 0x11,
        nfc = 0x12,
        quickinformacr = 0x13,
        evislegic = 0x14,
        microsensyslegic = 0x15,
        eps42 = 0x16,
        addimat = 0x17,
        pepper = 0x18,
        addimatcom = 0x19,
        bluecode = 0x1A,
        easybpi = 0x1B,
        tim = 0x1C,
        gmmc = 0x1D,
        unitedaccess = 0x1E,
        deliverynote = 0x1F,
        ventopay = 0x20,
        cardcomplete = 0x21,
        coinwaypay = 0x22,
        demo = 0x23,
        mobilepayment = 0x24,
        evislegic5 = 0x25,
        hobexapi = 0x26,
        ecredit = 0x27,
        magnetcard = 0x28,
        DispoPrepaid = 0x29,
        SYNOVIAResponsivePaymentProvider = 0x2A,
        Simple = 0x2B,
        Kunden = 0x2C,
        EMPLOYEE = 0x2D,
        Paybox = 0x2E,
        /// <summary>
        /// CryptoPay and CoinwayPay are aliases of coinwaypay (0x22), so a switch can list only one
        /// of the three, and the byte 0x22 converts back to any of those names.
        /// </summary>
        CryptoPay = coinwaypay,
        yn29 = 0x2F,
        CoinwayPay = coinwaypay,
        /// <summary>
        /// test and unknown jump to 0x63 and 0x64 (99 and 100), leaving 0x30 through 0x62
        /// unassigned.
        /// </summary>
        test = 0x63,
        unknown = 0x64,
    }

    public enum TransactionState : int
    {
        Idle = 0,
        /// <summary>
        /// Running through TimeOut take 1 to 4 implicitly. Error is pinned to 9 before 5 and 6 are
        /// listed, so numeric order differs from declaration order.
        /// </summary>
        Running,
        Requested,
        Committed,
        TimeOut,
        Error = 9,
        TimeOutJustBefore = 5,
        CancelByUser = 6,
        Succeed = 10,
        TransactionStarted = 11,
        StartTransactionCanceledByUser = 12,
        Pay = 13,
    }
}
