/*
 * Checks that payment data survives an XML round trip through Serializer. A TransactionData
 * request is wrapped in TransactionData2Serialize before it is serialized and is read back as that
 * wrapper type. A TransactionResult is serialized directly. Each test then compares the
 * deserialized fields with the values it set.
 */
using System;
using System.Collections.Generic;
using completeConnect.Common;
using completeConnect.Internal.Common;
using Xunit;

namespace Kassa.Tests
{
    public class CompleteConnectTests
    {
        [Fact]
        public void TransactionData_RoundTripsThroughSerializer()
        {
            var payment = new TransactionData
            {
                Amount = 12.50m,
                ReceiptNumber = 4711,
                MerchantReferenceId = "R-1001",
                PrintType = PrintType.physicalOnEcr,
                TerminalConnectionData = new ConnectionData { Host = "127.0.0.1", Port = "20007", TypeOfConnectionToTerminal = ConnectionType.TCP },
            };
            // The flag is set after the initializer, and the assertion at the end expects the
            // wrapper to carry it through the XML.
            payment.CloseConnection2TerminalWhenTransactionEnds = true;

            // Deserialize needs the target type and returns object, so the result is cast to the
            // same wrapper type that was serialized.
            string xml = Serializer.Serialize(new TransactionData2Serialize(payment));
            var back = (TransactionData2Serialize)Serializer.Deserialize(typeof(TransactionData2Serialize), xml);

            // Only the text form is checked here: it must begin with an XML declaration and
            // contain an element starting with TransactionData.
            Assert.StartsWith("<?xml", xml);
            Assert.Contains("<TransactionData", xml);
            Assert.Equal(12.50m, back.Amount);
            Assert.Equal(4711, back.ReceiptNumber);
            Assert.Equal("R-1001", back.MerchantReferenceId);
            Assert.Equal(PrintType.physicalOnEcr, back.PrintType);
            // Port is a string property, so the comparison is with "20007" and not with a number.
            Assert.Equal("20007", back.TerminalConnectionData.Port);
            Assert.Equal(ConnectionType.TCP, back.TerminalConnectionData.TypeOfConnectionToTerminal);
            Assert.True(back.CloseConnection2TerminalWhenTransactionEnds);
        }

        [Fact]
        public void TransactionResult_RoundTripsWithReceiptLinesAndCard()
        {
            var result = new TransactionResult
            {
                ResultCode = TransactionResultCode.Ok,
                Amount = 12.50m,
                ReceiptNumber = 4711,
                CustomerReceiptList = new List<string> { "Bier 4,50", "Schnitzel 8,00" },
                CardData = new CardDataTrx { CardType = new List<string> { "Maestro" } },
            };

            var back = (TransactionResult)Serializer.Deserialize(typeof(TransactionResult), Serializer.Serialize(result));

            Assert.Equal(TransactionResultCode.Ok, back.ResultCode);
            Assert.Equal(4711, back.ReceiptNumber);
            // The two receipt lines come back joined in the single CustomerReceipt string; the
            // test splits it on Environment.NewLine and drops empty entries, so a trailing line
            // break does not matter.
            Assert.Equal(new[] { "Bier 4,50", "Schnitzel 8,00" }, back.CustomerReceipt.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            // CardType is a list, so the single entry is compared as a one-element array.
            Assert.Equal(new[] { "Maestro" }, back.CardData.CardType);
        }
    }
}
