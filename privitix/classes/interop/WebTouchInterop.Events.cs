/*
 * Adds to the WebTouchInterop partial class the delegate types for its interop callbacks and the
 * enums naming its main screens and table views. It also declares InteropEventArgs, which carries
 * one JavaScript action string. Both public handler delegates take this args type.
 */
using System;


namespace privitix.classes.interop
{
    public partial class WebTouchInterop
    {
        #region InteropEvents
        public delegate void InteropFinishedEventHandler(object sender, InteropEventArgs e);

        public delegate void RunJavaScriptOnWebViewEventHandler(object sender, InteropEventArgs e);

        private delegate void ReadLoginCardCallback();

        private delegate void SetIDNRCallback(string IDNR);

        public enum MainScreens
        {
            Cart = 0,
            Payment = 1,
            // Der Rechnungsbildschirm ist der Zahlungsbildschirm.
            Billing = Payment,
            Table = 2,
            Customer = 3,
            Login = 4,
            Start = 5,
            OpenTables = 6,
            Transfer = 7,
            /// <summary>
            /// Screen values are not contiguous: they jump from 7 to 11, 51 and 61.
            /// </summary>
            Kiosk = 11,
            Messages = 51,
            Mobile=61
        }

        private enum TableView
        {
            View = 1,
            Assign = 2
        }
        #endregion
    }

    public class InteropEventArgs : EventArgs
    {
        /// <summary>
        /// Has no setter, so the action cannot change after construction.
        /// </summary>
        public String JavaScriptAction
        {
            get { return _javaScriptAction; }
        }
        /// <summary>
        /// Starts as String.Empty, but the constructor always overwrites it with its argument,
        /// which may be null.
        /// </summary>
        private String _javaScriptAction = String.Empty;

        public InteropEventArgs(String javaScriptAction)
        {
            _javaScriptAction = javaScriptAction;
        }
    }
}
