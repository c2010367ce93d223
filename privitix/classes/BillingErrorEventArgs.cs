/*
 * Event data holding one error message, given to the constructor and exposed through a get-only
 * property.
 */
using System;

namespace privitix.classes
{
    public class BillingErrorEventArgs : EventArgs
    {
        public BillingErrorEventArgs(string ErrorMessage) => m_errorMessage = ErrorMessage;
        public string ErrorMessage => m_errorMessage;
        string m_errorMessage = "";
    }
}
