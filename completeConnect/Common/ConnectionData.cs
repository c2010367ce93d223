/*
 * Holds how to reach the terminal and whether to close that connection when the transaction ends.
 */
using System;

namespace completeConnect.Common
{
    public class ConnectionData
    {
        public String ActiveCompanion { get; set; }
        public String Host { get; set; }
        public String Port { get; set; }
        public Nullable<ConnectionType> TypeOfConnectionToTerminal { get; set; }
        public Boolean CloseConnection2TerminalWhenTransactionEnds { get; set; }
    }
}
