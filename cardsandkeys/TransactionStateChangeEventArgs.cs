using System;

namespace cardsandkeys
{
    /// <summary>
    /// Zustand einer laufenden Zahlung; TransactionDetails trägt, was der Anbieter zu diesem Zustand liefert
    /// (zum Beispiel seine Antwort beim Start), sonst null.
    /// </summary>
    public class TransactionStateChangeEventArgs : EventArgs
    {
        public TransactionStateChangeEventArgs(TransactionState TransactionState, object TransactionDetails = null)
        {
            this.TransactionState = TransactionState;
            this.TransactionDetails = TransactionDetails;
        }

        public TransactionState TransactionState { get; }

        public object TransactionDetails { get; }
    }
}
