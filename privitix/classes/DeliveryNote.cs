/*
 * Writes a delivery note for the current cart to the local database and prints it.
 * CreateDeliveryNote takes the next number from NextDeliveryNumber, builds the header plus one
 * product statement per cart item, and runs them as one wrapped SQL batch. It then prints the note
 * whose number LastDeliveryNumber reads back and clears the bill. NextDeliveryNumber keeps its
 * result in m_currentdeliverynr for CurrentDeliveryNumber and gives -1 once the configured number
 * range is used up.
 */
using System;
using System.Text;
using System.Data;
using privitix.Properties;
using privitix.classes.entity;
using privitix.WSDataExchange;
using System.Windows.Forms;


namespace privitix.classes
{    
    /// <summary>
    ///Sammeln der Daten für den Lieferschein und versenden zur Aufbubereitung und Druck. Die Daten werden dann Tabellen Lieferschein (Header) und Lieferscheinprodukte (Positionen) geschrieben.
    /// </summary>
    public class DeliveryNote
    {
        private long m_currentdeliverynr = long.MinValue;
        private DateTime m_lastDeliveryNote = DateTime.MinValue;

        /// <summary>
        ///Letzte Lieferscheinnummer die einem Lieferschein zugewiesen wurde
        /// </summary>
        public long CurrentDeliveryNumber
        {
            get
            {
                // Gives the number NextDeliveryNumber last computed; it does not query the
                // database.
                return (int)m_currentdeliverynr;
            }
        }

        /// <summary>
        ///Nächste Lieferscheinnummer die einem Lieferschein zugewiesen werden soll 
        /// </summary>
        public long NextDeliveryNumber
        {
            get
            {
                object NextNr = null;
                // Every read runs the query again and overwrites m_currentdeliverynr, so reading
                // this property changes state.
                NextNr = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.NextDeliveryNoteNumber, DataBase.DatabaseType.LocaleDatabase);
                // A stored number gives that number plus one, so 1041 gives 1042. DBNull or 0
                // means no note exists yet.
                if (!Convert.IsDBNull(NextNr) && Convert.ToInt64(NextNr) != 0)
                {
                    m_currentdeliverynr = Convert.ToInt64(NextNr) + 1;
                }
                else
                {    //Nötig für neue Datenbank oder fals der Laden das erste mal den Lieferschein verwendet
                    // The start value comes from the settings and is raised above the current
                    // delivery number setting: FirstInvoiceNumber 1000 and CurrentDeliveryNumber
                    // 1005 give 1006.
                    m_currentdeliverynr = GlobalVars.Setting.FirstInvoiceNumber;

                    //Eigentlich nur bei neuer Datenbank nötig
                    if (m_currentdeliverynr <= GlobalVars.Setting.CurrentDeliveryNumber)
                        m_currentdeliverynr = GlobalVars.Setting.CurrentDeliveryNumber + 1;
                }

                // Past LastInvoiceNumber the range is used up and -1 is returned, which
                // CreateDeliveryNote reports and refuses. Example: LastInvoiceNumber 1041 and a
                // computed 1042 give -1.
                if (m_currentdeliverynr > GlobalVars.Setting.LastInvoiceNumber)
                    m_currentdeliverynr = -1;

                return m_currentdeliverynr;
            }
        }

        /// <summary>
        ///Letzte Lieferscheinnummer die aus der Datenbank stammt
        /// </summary>
        public long LastDeliveryNumber
        {
            get
            {
                object NextNr = null;
                NextNr = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.LastDeliveryNumber, DataBase.DatabaseType.LocaleDatabase);
                // No note in the database (DBNull or 0) gives -1.
                if (!Convert.IsDBNull(NextNr) && Convert.ToInt64(NextNr) != 0)
                    return Convert.ToInt64(NextNr);
                return -1;
            }
        }

        /// <summary>
        ///Check of customer and user, writing data
        ///to Lieferschein(Header) und Lieferscheinprodukte(position) in Database and printing the Lieferschein
        /// </summary>
        public bool CreateDeliveryNote(string PrinterName = null)
        {
            // Stops before any state changes when user checking and the cashier lock are on and no
            // database user is logged in. This return is outside the try, so the finally below
            // does not run.
            if (GlobalVars.Setting.CheckUserBeforeBilling && GlobalVars.Setting.lock_cashier && string.IsNullOrEmpty(GlobalVars.Setting.DatabaseUser))
            {
                Utils.ShowMessage("Kein Benutzer angemeldet");
                return false;
            }

            bool retVal = false;
            Utils.DatabaseTime();
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            GlobalVars.Action();

            int MyID_Customer = 0;

            //Die nächsten freie Lieferschein ermitteln
            long ldeliveryno = NextDeliveryNumber;

            StringBuilder sbSQLCode = new StringBuilder();

            try
            {
                // Returns inside this try still run the finally, which resets the cursor, the bill
                // state and the billing mode.
                if (!GlobalVars.DataBase.ConnectionIsValid())
                {
                    MessageBox.Show(Privitix.Languages.Resources.Error_NoDatabaseConnection, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                if (ldeliveryno == -1)
                {
                    Utils.ShowMessage("Lieferscheinnummernbereich erschöpft");
                    return false;
                }

                // Without a customer only a message appears; the note is still written with
                // customer ID 0.
                if (GlobalVars.Customer.Exists)
                    MyID_Customer = Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_Person"]);
                else
                {
                    //Kein Kunde ausgewählt
                    Utils.ShowMessage("Kein Kunde ausgewählt");
                }

                

                // Anything is written only when there is sale data; otherwise retVal stays false
                // and the method returns false without a message.
                if (GlobalVars.DataBase.SaleDataCount > 0)
                {
                    //Header
                    sbSQLCode.Append(GlobalVars.SQLCommand.DeliveryNoteHeader(ldeliveryno, MyID_Customer));

                    //Data
                    foreach (privitix.classes.entity.CartItem Item in GlobalVars.Billing.CurrentCart.Items)
                    {
                        sbSQLCode.Append(GlobalVars.SQLCommand.DeliveryNoteProduct(Item));
                    }

                    //Alles in Transaktion einpacken
                    string TmpSQL = GlobalVars.SQLCommand.CreateTryCatchBlock(sbSQLCode.ToString(), 5);
                    // The header and all item statements go to the local database as one batch
                    // built by CreateTryCatchBlock.
                    GlobalVars.DataBase.ExecuteNonQuery(TmpSQL, DataBase.DatabaseType.LocaleDatabase, 30);

                    retVal = true;

                    // Printing comes after the insert because it reads the number back through
                    // LastDeliveryNumber. Clearing the bill afterwards empties the cart that was
                    // just written.
                    PrintCurrentDeliveryNote(true, PrinterName);
                    GlobalVars.Billing.DeleteBill(true);
                    GlobalVars.Billing.Total = GlobalVars.Billing.CalculateTotal();
                    GlobalVars.SetLastTableAction();

                    // Flags pending data for the web transfer when transfer is enabled.
                    if (GlobalVars.Setting.Transfer)
                        if (!GlobalVars.WebTransfer.DataToTransfer)
                            GlobalVars.WebTransfer.DataToTransfer = true;

                    m_lastDeliveryNote = System.DateTime.Now;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                // A failure is shown and logged. retVal keeps its value, so a failure after the
                // insert, for example while printing, still returns true.
                Utils.ShowMessage(ex.Message);
                Log.LogError(ex, "DeliveryNote.CreatDeliverynote");
                return retVal;
            }
            finally
            {
                // Runs on every return inside the try and on exceptions: closes connections,
                // restores the cursor, ends the running bill and switches back to menu mode.
                GlobalVars.DataBase.CloseConnections();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                GlobalVars.Billing.RunningBill = false;
                GlobalVars.Billing.CurrentBillingMode = Billing.BillingMode.Menu;
            }
        }

        private void PrintCurrentDeliveryNote(bool PrintAsynch, string PrinterName)
        {
            // Asynchronous printing needs both the caller's request and the PrintAsynch setting;
            // false from the caller always prints synchronously.
            if (PrintAsynch)
                PrintAsynch = GlobalVars.Setting.PrintAsynch;

            Printing prn = new Printing();
            prn.ClearStringsToKnow();
            // Both paths print the number LastDeliveryNumber reads from the database now, not the
            // number computed before the insert.
            if (PrintAsynch)
                prn.PrintDeliveryNoteAsynchronous(LastDeliveryNumber, PrinterName);
            else
                prn.PrintDeliveryNote(LastDeliveryNumber, PrinterName);
        }
    }
}
