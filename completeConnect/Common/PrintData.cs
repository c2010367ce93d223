/*
 * Lists objects to print and the terminal connection to print through.
 */
using System;
using System.Collections.Generic;

namespace completeConnect.Common
{
    public class PrintData
    {
        public List<Object> Objects2Print { get; set; }

        public ConnectionData TerminalConnectionData { get; set; }
    }
}
