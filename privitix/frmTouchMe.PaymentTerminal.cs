/*
 * Connects the till form to card payment terminals, a dispensing system's serial protocol and an
 * external export service, and runs their end-of-day steps, a single-instance check and the
 * monthly support credit. Flags in GlobalVars.Setting decide which of these run.
 * InitPaymentControll sets up up to two card reader controls, PaymentControllDayClose asks them
 * for their day totals and prints them, and ClosePaymentControll shuts them down. The day-close
 * text travels to the print handler through the shared _endOfDayText field. Device callbacks can
 * arrive off the UI thread, so the handlers that change lblDescr re-run themselves on the form's
 * thread; that label is the shared status display for all of these steps.
 */
using cardsandkeys;
using privitix.classes;
using Infragistics.Win.UltraWinGrid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlTypes;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Web.Services;
using System.Windows.Forms;

using touchme;

namespace privitix
{
	public partial class frmTouchMe : Form
	{

      /// <summary>
      /// Returns true when this instance may run. With OpenTwice off, it holds an exclusive handle
      /// on a lock file under the user's application data folder, so a second instance fails to
      /// open it and ends up in the catch branch.
      /// </summary>
      private bool CheckPrivitixAlreadyStarted()
      {
        // The ctLockFile null check means that once this instance holds the lock, later calls
        // return true without touching the file again.
        if (!GlobalVars.Setting.OpenTwice && this.ctLockFile == null)
        {
            try
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + (@"\WBV\CT_LOCK_FILE");

                // File.Open with FileMode.Open needs an existing file, so an empty lock file is
                // created first and its creating handle is closed at once; leaving that handle
                // open would block the exclusive open that follows.
                if (!System.IO.File.Exists(path))
                {
                    this.ctLockFile = File.Create(path);
                    this.ctLockFile.Close();
                    ctLockFile = null;

                }
                // FileShare.None plus keeping the stream in ctLockFile is what makes the lock
                // work: the handle stays open for the life of the process, and any other open
                // attempt throws.
                this.ctLockFile = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None);
                return true;
            }
            catch
            {
                // Any failure here counts as "already started", including a missing SYNOVIA
                // folder or lack of access rights.
                System.Windows.Forms.MessageBox.Show("KASSA KANN NICHT mehrfach gestartet werden");
                // Exit is requested, but the method still returns false so the caller can stop its
                // own start-up work.
                System.Windows.Forms.Application.Exit();
                return false;
            }
        }
        else
        {
            return true;
        }
      }

      /// <summary>
      /// Turns this till into a read-only monitor when it runs as the mobile host with
      /// MobileLockTill set. Selling input is disabled and the mobile log grid is shown in its
      /// place.
      /// </summary>
      private void LockForMobile()
      {
        if ( GlobalVars.Setting.IsMobileHost && GlobalVars.Setting.MobileLockTill == true)
        {
          this.ugtSell.Enabled = false;
          this.ucEGRebate.Enabled = false;
          this.txtPcs.Enabled = false;
          this.txtSFilter.Enabled = false;
          this.lblDescr.Text = "Mobiler Server\nKassa gesperrt";
          this.lblDescr.Visible = true;
          this.lblDescr.BringToFront();

          ugMobileLog.Visible = true;
          ugMobileLog.BringToFront();
          // The MobileOrder is created lazily here so the grid has a MobileLogItems source even if
          // no mobile order existed before.
          if (mobileOrder == null)
            this.mobileOrder = new classes.MobileOrder();
          ugMobileLog.DataSource = this.mobileOrder.MobileLogItems;

          // Enabling the control box and the minimize and maximize buttons lets the locked monitor
          // window be handled like a normal window.
          this.ControlBox = true;
          this.MaximizeBox = true;
          this.MinimizeBox = true;
         
        }
      }

      #region "eventhandler"

      private void frmTouchMe_EnabledChanged(object sender, EventArgs e)
      {
        Log.LogInfo("frmTouchMe_EnabledChanged", this.Name);

        // The buttons are rebuilt each time the form becomes enabled again, for example after a
        // modal step disabled it; disabling does nothing here.
        if (this.Enabled == true)
          this.CreateButtons(1);

      }


      /// <summary>
      /// Handles the preset amount buttons. IDClicked carries the amount in hundredths, so an ID of
      /// 2000 becomes 20.00.
      /// </summary>
      private void ucDefaultPaymentAmounts_Clicked(object sender, touchme.ClickedEventArgs e)
      {
        Log.LogInfo("ucDefaultPaymentAmounts_Clicked", this.Name);

        try
        {
          decimal dAmount = ((decimal)e.IDClicked) / 100;

          // Tags starting with "R-" mark cash-given buttons. The first click replaces CashGiven
          // and later clicks add to it, so clicking 50.00 and then 20.00 gives 70.00. Nothing in
          // this method resets _firstReturnCashClicked.
          if (e.CurrentTag.StartsWith("R-"))
          {
            // cash return
            if (this._firstReturnCashClicked == false)
            {
              // if first return cash button clicked, add to new given cash amount
              GlobalVars.Billing.CashGiven = dAmount;
              this._firstReturnCashClicked = true;
            }
            else
            {
              // if not first return cash button clicked, append amount to given cash amount
              GlobalVars.Billing.CashGiven = GlobalVars.Billing.CashGiven + dAmount;
            }
            
            // Bar Gegeben aktualisieren
            txtPMGiven.Text = GlobalVars.Billing.CashGiven.ToString("#,##0.00");
            // Summe aktualisieren für korrekte wechselgeldanzeige, gerundet im useControl
            lblToPay.Text = this.CalculateTotal().ToString("#,##0.00");
          }
          else
          {
            // Other buttons book a payment in the payment category used last; without one, the
            // user is asked to pick a payment type first.
            if (GlobalVars.Billing.LastUsedPaymentCategoryId.HasValue == true)
            {
              // Example for the subtraction: with a button of 50.00 and a LastPaymentAmount of
              // 30.00, only 20.00 is passed to AddPayment, so the total booked matches the button.
              if (GlobalVars.Billing.FirstPaymentWithId == true)
              {
                // jede dazugebuchte zahlungsart wird auf dem vorherigen wert berechnet
                dAmount = dAmount - GlobalVars.Billing.LastPaymentAmount;
              }

              AddPayment(GlobalVars.Billing.LastUsedPaymentCategoryId.Value, dAmount);
            }
            else
            {
              MessageBox.Show("Wählen Sie bitte zuvor eine Zahlungsart aus!");
            }
          }
        }
        catch (Exception ex)
        {
          Log.LogError(ex, this.Name + ".ucDefaultPaymentAmounts_Clicked", true);
        }
      }

      /// <summary>
      ///  Initiats the Dispencing-System-Protocoll 
      /// </summary>
      public void InitEprotokoll()
      {
        Log.LogInfo("InitEprotokoll", this.Name);

        try
        {
          // Nothing is set up unless the dispensing input is switched on; m_eprotokoll then stays
          // as it was.
          if (GlobalVars.Setting.UseDispensingSystemIn == true)
          {
            // init the serial port
            this.m_eprotokoll = new classes.EProtokoll();
            this.m_eprotokoll.ComPort = GlobalVars.Setting.DispensingSystemSerialPort;
            this.m_eprotokoll.Setting = GlobalVars.Setting.DispensingSystemSerialSetting;
            this.m_eprotokoll.PollString = GlobalVars.Setting.DispensingSystemPollString;
            this.m_eprotokoll.PollIntervall = GlobalVars.Setting.DispensingSystemPollIntervall;
            this.m_eprotokoll.CommandSetup = GlobalVars.Setting.DispensingSystemCMDSetup;

            // ReadData is set before the Data handler is attached, so whatever the protocol object
            // reads right away may be raised before a subscriber exists.
            this.m_eprotokoll.ReadData = true;
            this.m_eprotokoll.Data += new classes.EProtokoll.DataRecievedHandler(this.m_eprotokoll_Data);
          }
        }
        catch (Exception ex)
        {
          Log.LogError(ex, this.Name + ".InitEprotokoll", true);
        }
      }

      /// <summary>
      /// Event-Handler for EPROTOCOLL
      /// </summary>
      /// <param name="eP"></param>
      /// <param name="e"></param>
      private void m_eprotokoll_Data(classes.EProtokoll eP, classes.EProtokoll.DataRecieved e)
      {
        // Called by the protocol object for every received record, possibly from its reading
        // thread.
        try
        {

          // When called off the UI thread, the method re-enters itself through Invoke, which
          // blocks until the UI thread has processed the record. All work below therefore runs on
          // the form's thread.
          if(this.lblDescr.InvokeRequired )
          {
            m_eprotokoll_DataCallback d = new m_eprotokoll_DataCallback(this.m_eprotokoll_Data);
            this.Invoke(d, new object[] { eP, e });
          }
          else if (e.PLU > 0)
          {

            // The waiter number from the device is looked up as a user name and becomes the
            // current user for the booking.
            GlobalVars.CurrentUser= GlobalVars.UserDataList.GetUserByUserName(e.WaiterNumber.ToString());
            try
            {
              // Any failure in the table lookup, including a null scalar that Convert cannot turn
              // into an int, falls back to the configured default table.
              GlobalVars.Billing.TableId = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.DefaultTable(e.TableNr.ToString()), classes.DataBase.DatabaseType.LocaleDatabase));
            }
            catch
            {
              GlobalVars.Billing.TableId = GlobalVars.Setting.DefaultTable;
            }



            GlobalVars.Billing.AddMenue(e.PLU, e.Pieces, "DispensingSystemCode", "BM", false, null, false, null, false, null, 0, null, null, false, false);

            // cut out first line
            int firstLineEnd = this.lblDescr.Text.IndexOf("\n");
            // Remove keeps the text from the first newline onward, newline included, so the old
            // header line is dropped while the earlier entries stay below the new one. With no
            // newline in the label, the history is cleared.
            string sDesc = firstLineEnd >= 0 ? this.lblDescr.Text.Remove(0, firstLineEnd) : string.Empty;
            // The label is rebuilt as a header naming the PLU, then a line with the time and the
            // zero-padded pieces, PLU, waiter and table, then the older entries. For example,
            // pieces 2 and PLU 15 appear as "Stk.: 002 PLU: 0015".
            this.lblDescr.Text = "Schankanlagenbetrieb(" + e.PLU.ToString() + ")\n" +  System.DateTime.Now.ToString("HH:mm:ss") + " Stk.: " + e.Pieces.ToString("000") + " PLU: " + e.PLU.ToString("0000") + " User: " + e.WaiterNumber.ToString("0000") + " Tisch: " + e.TableNr.ToString("0000") + sDesc;


            // The table is booked only when the protocol object reports no return message for this
            // record.
            if (String.IsNullOrEmpty(eP.ReturnMessage))
            {
              GlobalVars.Billing.TableBook(false, Billing.BookingStatus.Classic, false);
            }

          }
        }
        catch (Exception ex)
        {
          Log.LogError(ex, "m_eprotokoll_Data", false);
        }

      }

      private void btnToggleMenuPayments_Click(object sender, EventArgs e)
      {
        Log.LogInfo("btnToggleMenuPayments_Click", this.Name);

        this.ToggleMenuePaymentsVisibility(false);
      }

      /// <summary>
      /// With hidePayments false, this toggles: visible payments are hidden and the menu control is
      /// shown, and hidden payments are shown. With hidePayments true, it only hides and leaves the
      /// menu control alone.
      /// </summary>
      private void ToggleMenuePaymentsVisibility(bool hidePayments)
      {
        Log.LogInfo("ToggleMenuePaymentsVisibility", this.Name);

        try
        {
          if (hidePayments == true || pnlPayments.Visible == true)
          {
            // hide payments
            this.uctmPayment.Visible = false;
            this.uctmBillingButtons.Visible = false;
            this.pnlPayments.Visible = false;
            this.pnlCustomer.Visible = false;
            this.ugtSell.Visible = false;
            this.ucEGRebate.Visible = false;

            if (hidePayments == false)
              this.ShowMenuControl(-2);
          }
          else
          {
            
            // show payments
            this.ShowMenuControl(Int32.MinValue);
            uctmPayment.Visible = true;
            this.uctmBillingButtons.Visible = true;
            pnlPayments.Visible = true;
            this.pnlCustomer.Visible = true;
            ucEGRebate.Visible = true;
            this.ugtSell.Visible = true;
          }
        }
        catch (Exception ex)
        {
          Log.LogError(ex, this.Name + ".ToggleMenuePaymentsVisibility", true);
        }
        
      }

      /// <summary>
      /// Werden zusätzliche Kartenleser angebunden so werden diese überwacht
      /// Die Parameter werden von hier über die Tabelle tconfig ermittelt
      /// </summary>
      private void InitPaymentControll()
      {
        // Configures one or two card reader controls from settings; an empty card type string
        // leaves that reader unconfigured.
        try
        {
          // With web touch active, neither reader is set up, and the day-close and close methods
          // still check only the card type settings.
          if (GlobalVars.Setting.UseWebTouch == true)
            return;

          if (GlobalVars.Setting.PaymentCardType.Length > 0)
          {
            
            ucCashlessPayment.type = ucCashlessPayment.TypeFromString(GlobalVars.Setting.PaymentCardType);
            ucCashlessPayment.ComPort = GlobalVars.Setting.PaymentCardPort;
            ucCashlessPayment.Setting = GlobalVars.Setting.PaymentCardSetting;
            ucCashlessPayment.maxAmount = GlobalVars.Setting.MaxCardAmount;

            // Each reader logs into its own folder under the application data WBV folder, named
            // after its card type string.
            ucCashlessPayment.LogPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\" + GlobalVars.Setting.PaymentCardType;
            ucCashlessPayment.TerminalIP = GlobalVars.Setting.PaymentTerminalIP;
            ucCashlessPayment.TerminalPort = GlobalVars.Setting.PaymentTerminalPort;
            ucCashlessPayment.QuickMode = GlobalVars.Setting.PaymentQuickMode;
            // Both readers share these Display and StateChange handlers, so messages from either
            // one land in lblDescr.
            ucCashlessPayment.Display += new cardsandkeys.ucCardsAndKeys.DisplayEventHandler(this.UcCashlessPayment_Display);
            ucCashlessPayment.StateChange += new cardsandkeys.ucCardsAndKeys.StateChangeEventHandler(this.UcCashlessPayment_StateChange);
            ucCashlessPayment.PepperShop = GlobalVars.Setting.PaymentPepperShop;
            ucCashlessPayment.PepperCompany = GlobalVars.Setting.PaymentPepperCompany;
            ucCashlessPayment.PepperLanguage = GlobalVars.Setting.PaymentPepperLanguage;
            ucCashlessPayment.PepperReceiptFormat = GlobalVars.Setting.PaymentPepperRecieptFormat;
            ucCashlessPayment.PepperCashRegisterNumber = GlobalVars.Setting.PaymentPepperCashRegisterNumber;
            ucCashlessPayment.PepperTerminalType = GlobalVars.Setting.PaymentPepperTerminalType;
            ucCashlessPayment.Header = GlobalVars.Setting.PaymentHeader;
            ucCashlessPayment.PassWord = GlobalVars.Setting.PaymentPassword;
            ucCashlessPayment.CheckAmount = false;
            // The first reader is started by setting Running; with PaymentAutoClose it is closed
            // right away through Close(false).
            ucCashlessPayment.Running = true;

            if (ucCashlessPayment.type == cardsandkeys.CardType.DispoPrepaid)
            {
              // Prepaid cards of this type get the restaurant id as their prefix.
              ucCashlessPayment.Prefix = classes.GlobalVars.Setting.idRestaurant.ToString();
            }

            if (GlobalVars.Setting.PaymentAutoClose == true)
              ucCashlessPayment.Close(false);

          }

          if (GlobalVars.Setting.PaymentCardType2.Length > 0)
          {
            // The second reader is parsed by the first control's TypeFromString and started
            // through Init() rather than Running, and it has no auto-close step.
            ucCashlessPayment2.type = ucCashlessPayment.TypeFromString(GlobalVars.Setting.PaymentCardType2);
            ucCashlessPayment2.ComPort = GlobalVars.Setting.PaymentCardPort2;
            ucCashlessPayment2.Setting = GlobalVars.Setting.PaymentCardSetting2;
            ucCashlessPayment2.maxAmount = GlobalVars.Setting.MaxCardAmount;

            ucCashlessPayment2.LogPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\" + GlobalVars.Setting.PaymentCardType2;
            ucCashlessPayment2.TerminalIP = GlobalVars.Setting.PaymentTerminalIP2;
            ucCashlessPayment2.TerminalPort = GlobalVars.Setting.PaymentTerminalPort2;
            ucCashlessPayment2.QuickMode = GlobalVars.Setting.PaymentQuickMode2;
            ucCashlessPayment2.Display += new cardsandkeys.ucCardsAndKeys.DisplayEventHandler(this.UcCashlessPayment_Display);
            ucCashlessPayment2.StateChange += new cardsandkeys.ucCardsAndKeys.StateChangeEventHandler(this.UcCashlessPayment_StateChange);
            ucCashlessPayment2.PepperShop = GlobalVars.Setting.PaymentPepperShop2;
            ucCashlessPayment2.PepperCompany = GlobalVars.Setting.PaymentPepperCompany2;
            ucCashlessPayment2.PepperLanguage = GlobalVars.Setting.PaymentPepperLanguage2;
            ucCashlessPayment2.PepperReceiptFormat = GlobalVars.Setting.PaymentPepperRecieptFormat2;
            ucCashlessPayment2.PepperCashRegisterNumber = GlobalVars.Setting.PaymentPepperCashRegisterNumber2;
            ucCashlessPayment2.PepperTerminalType = GlobalVars.Setting.PaymentPepperTerminalType2;
            ucCashlessPayment2.Header = GlobalVars.Setting.PaymentHeader2;
            ucCashlessPayment2.PassWord = GlobalVars.Setting.PaymentPassword2;
            if (ucCashlessPayment2.type == cardsandkeys.CardType.DispoPrepaid)
            {
              ucCashlessPayment2.Prefix = classes.GlobalVars.Setting.idRestaurant.ToString();
            }
            ucCashlessPayment2.CheckAmount = false;
            ucCashlessPayment2.Init();

          }

        }
        catch (Exception ex)
        {
          Log.LogError(ex, "frmTouchMe.InitPaymentControll", true);
        }
      }

      private void UcCashlessPayment_StateChange(object sender, cardsandkeys.StateChangeEventArgs e)
      {
        try
        {
        // Each state change is appended as a new line, so the label grows until another step
        // replaces its text. Exceptions here are swallowed without logging.
        this.lblDescr.Text = this.lblDescr.Text + "\n" + e.State;
            this.lblDescr.Refresh();
        }
        catch
        {
            
        }
      }
      
      private void UcCashlessPayment_Display(object sender, DisplayEventArgs e)
      {
        try
        {
          this.SetText(e.Text);
        }
        catch (Exception ex)
        {
          Log.LogError(ex, this.Name + ".UcCashlessPayment_Display", true);
        }
      }
      /// <summary>
      /// Sets the status label from any thread; Invoke runs the same method synchronously on the UI
      /// thread.
      /// </summary>
      private void SetText(string text)
      {
        // InvokeRequired required compares the thread ID of the
        // calling thread to the thread ID of the creating thread.
        // If these threads are different, it returns true.
        if (this.lblDescr.InvokeRequired)
        {
          StringArgReturningVoidDelegate d = new StringArgReturningVoidDelegate(this.SetText);
          this.Invoke(d, new object[] { text });
        }
        else
        {
          this.lblDescr.Text = text;
          this.lblDescr.Refresh();
        }
      }

      /// <summary>
      /// Refreshes the sales grid and the total label after the cart changes, re-invoking itself on
      /// the UI thread when called from another thread.
      /// </summary>
      private void AfterCartChanged()
      {
        if (this.InvokeRequired)
        {
          AfterCartChangedVoidDelegate d = new AfterCartChangedVoidDelegate(this.AfterCartChanged);
          this.Invoke(d);
        }
        else
        {
          this.ugtSell.Refresh();
          this.lblSum.Text = this.CalculateTotal().ToString("#,##0.00");
        }
      }

      /// <summary>
      /// Runs the terminal day close for each configured reader, prints and logs any returned
      /// report, and records when this happened. _endOfDayText must be set before Print, because
      /// prntDayClose_PrintPage draws that field.
      /// </summary>
      private void PaymentControllDayClose()
      {
        try
        {
          if (GlobalVars.Setting.PaymentCardType.Length > 0)
          {
            _endOfDayText = string.Empty;
            this.lblDescr.Text = "Tagesabschluss gestartet...";
            this.lblDescr.Visible = true;
            this.lblDescr.BringToFront();

            // With no terminal list, one day close runs against the already configured terminal.
            if (string.IsNullOrEmpty(GlobalVars.Setting.PaymentTerminalDayCloseList))
            {
              ucCashlessPayment.DayClose();
              _endOfDayText = ucCashlessPayment.EndOfDayText;
              if (string.IsNullOrEmpty(_endOfDayText) == false)
              {
                this.prntDayClose.DocumentName = "EndOfDay_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                this.prntDayClose.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                // Printing is skipped when the configured printer is not valid, but the report is
                // still written to a log file.
                if (this.prntDayClose.PrinterSettings.IsValid == true)
                  this.prntDayClose.Print();

                System.IO.File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\logs\PaymentDayClose_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log", _endOfDayText);
                // The last-day-close setting is updated only when the terminal returned report
                // text.
                GlobalVars.Setting.UpdateSettingInDatabase("LastPaymentControllDayClose", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
              }
            }
            else
            {
              // Commas and semicolons both separate entries. Each entry is closed, redirected and
              // restarted on the first reader in turn. With two entries, the log files get _T1_
              // and _T2_ in their names.
              string[] terminalIPs = GlobalVars.Setting.PaymentTerminalDayCloseList.Replace(",", ";").Split(';');
              int terminalID = 0;
              foreach (string terminalIP in terminalIPs)
              {
                terminalID += 1;
                // The reader is closed before TerminalIP is changed, and Running is set again
                // afterwards, so each day close talks to the new address.
                ucCashlessPayment.Close(false);
                ucCashlessPayment.TerminalIP = terminalIP;
                ucCashlessPayment.Running = true;
                ucCashlessPayment.DayClose();
                _endOfDayText = ucCashlessPayment.EndOfDayText;
                if (string.IsNullOrEmpty(_endOfDayText) == false)
                {
                  this.prntDayClose.DocumentName = "EndOfDay_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
                  this.prntDayClose.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
                  if (this.prntDayClose.PrinterSettings.IsValid == true)
                    this.prntDayClose.Print();

                  System.IO.File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\logs\PaymentDayClose_T" + terminalID.ToString("0") + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log", _endOfDayText);
                  GlobalVars.Setting.UpdateSettingInDatabase("LastPaymentControllDayClose", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                }
              }

            }
            this.lblDescr.Visible = false;
          }

          // The second reader always uses its single configured terminal and writes its log
          // without a terminal number.
          if (GlobalVars.Setting.PaymentCardType2.Length > 0)
          {
            _endOfDayText = string.Empty;
            this.lblDescr.Text = "Tagesabschluss gestartet...";
            this.lblDescr.Visible = true;
            this.lblDescr.BringToFront();
            ucCashlessPayment2.DayClose();
            _endOfDayText = ucCashlessPayment2.EndOfDayText;
            if (string.IsNullOrEmpty(_endOfDayText) == false)
            {
              this.prntDayClose.DocumentName = "EndOfDay_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
              this.prntDayClose.PrinterSettings.PrinterName = GlobalVars.Setting.PrinterName;
              if (this.prntDayClose.PrinterSettings.IsValid == true)
                this.prntDayClose.Print();

              System.IO.File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\WBV\KASSA\logs\PaymentDayClose_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log", _endOfDayText);
              GlobalVars.Setting.UpdateSettingInDatabase("LastPaymentControllDayClose", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
            }
            this.lblDescr.Visible = false;
          }

        }
        catch (Exception ex)
        {
          // The status label is hidden on failure too, so a failed day close does not leave
          // "Tagesabschluss gestartet..." on screen.
          this.lblDescr.Visible = false;
          Log.LogError(ex, "frmTouchMe.PaymentControllDayClose",  true);
        }
      }

      /// <summary>
      /// Closes and disposes each reader whose card type is set; Close(true) is called before
      /// Dispose for both.
      /// </summary>
      private void ClosePaymentControll()
      {

        try
        {
          if (GlobalVars.Setting.PaymentCardType.Length > 0)
          {
              ucCashlessPayment.Close(true);
              ucCashlessPayment.Dispose();
            }

          if (GlobalVars.Setting.PaymentCardType2.Length > 0)
          {
            ucCashlessPayment2.Close(true);
              ucCashlessPayment2.Dispose();
          }

        }
        catch (Exception ex)
        {
          Log.LogError(ex, "frmTouchMe.ClosePaymentControll", true);
        }
      }

      /// <summary>
      /// Sends the export file to the external service and, when stock updates are on, waits for
      /// the service to confirm the import before showing the stocktaking dialog.
      /// </summary>
      private void ExportToNecta()
      {

        try
        {
          if (GlobalVars.Setting.UseNectaInterface == true)
          {
            this.lblDescr.Text = "Nectaexport wird verarbeitet...";
            this.lblDescr.Visible = true;
            this.lblDescr.BringToFront();

            classes.NectaWebInterface necta = new NectaWebInterface();
            necta.CreateExportFile();
            // Login and upload happen only when CreateExportFile produced a file; the logout below
            // runs whenever this branch was entered.
            if (necta.ExportFileExists == true)
            {
              necta.Login(GlobalVars.Setting.NectaClient, GlobalVars.Setting.NectaUser, GlobalVars.Setting.NectaPassword, GlobalVars.Setting.NectaLanguage);

              if (necta.HasValidSession() == true)
              {
                // The service's last import timestamp is read before posting, so a later timestamp
                // afterwards shows that this upload was processed.
                DateTime lastTimeStamp = Convert.ToDateTime(necta.GetLastCashImportTimestamp());

                DateTime dtStart = DateTime.Now;

                necta.PostExportFiles();

                if (necta.FileExportCount > 0 && GlobalVars.Setting.NectaStockUpdate)
                {
                  // Polling blocks the UI thread in 15-second steps. Refresh repaints the label so
                  // that a growing row of dots shows progress. For example, a limit of 60 seconds
                  // allows about four checks before the timeout message.
                  Thread.Sleep(15 * 1000);
                  while (!(lastTimeStamp < Convert.ToDateTime(necta.GetLastCashImportTimestamp())))
                  {
                    lblDescr.Text = lblDescr.Text + ".";
                    this.Refresh();
                    if (DateTime.Now.Subtract(dtStart).TotalSeconds > GlobalVars.Setting.NectaMaxTransferSeconds)
                    {
                      MessageBox.Show("Der Necta Transfer wurde nicht\nim Zeitrahmen bestätigt!", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                      break;
                    }
                      Thread.Sleep(15 * 1000);
                  }
                }
              }
              necta.Logout();
            }
            // The stocktaking dialog opens whenever stock updates are on, even when no export file
            // was produced or the confirmation timed out.
            if (GlobalVars.Setting.NectaStockUpdate)
            {
              frmNectaStocktaking fNS = new frmNectaStocktaking();
              fNS.ShowDialog();
            }
          }

        }
        catch (Exception ex)
        {
          Log.LogError(ex, this.Name + ".ExportToNecta", true);
        }
      }
      #endregion

      /// <summary>
      /// Draws the day-close receipt on a single page. Each line moves iTop down by the font height
      /// plus LineSpace; for example, a top of 10, a height of 15 and a spacing of 2 put the next
      /// line at 27.
      /// </summary>
      private void prntDayClose_PrintPage(object sender, PrintPageEventArgs e)
      {
        try
        {

          Font myFontHeader = new System.Drawing.Font("Courier New", GlobalVars.Setting.HeaderFontSize, FontStyle.Bold);
          Font myFontDescription = new System.Drawing.Font("Courier New", GlobalVars.Setting.PrintFontSize);
          Font myFontDescriptionBold = new System.Drawing.Font("Courier New", GlobalVars.Setting.PrintFontSize, FontStyle.Bold);


          int iLeft = GlobalVars.Setting.PrintLeft;
          int iTop = GlobalVars.Setting.PrintTop;
          int iLineSpace = GlobalVars.Setting.LineSpace;


          string printString = GlobalVars.Setting.InvPrintOutHeader;
          e.Graphics.DrawString(printString, myFontHeader, Brushes.Black,
              iLeft, iTop);
          iTop = iTop + (int)myFontHeader.GetHeight() + iLineSpace;

          printString = GlobalVars.Setting.InvPrintOutLine1;
          e.Graphics.DrawString(printString, myFontDescription, Brushes.Black,
              iLeft, iTop);
          iTop = iTop + (int)myFontDescription.GetHeight() + iLineSpace;

          printString = "Restaurant: " + GlobalVars.Setting.RestaurantDesc;
          e.Graphics.DrawString(printString, myFontDescriptionBold, Brushes.Black,
              iLeft, iTop);
          // The restaurant and day lines are drawn in bold, but the step down uses the regular
          // font's height.
          iTop = iTop + (int)myFontDescription.GetHeight() + iLineSpace;

          printString = ("Tag: " + this.dtClose.ToShortDateString());
          e.Graphics.DrawString(printString, myFontDescriptionBold, Brushes.Black,
              iLeft, iTop);
          iTop = iTop + (int)myFontDescription.GetHeight() + iLineSpace;


          // The whole terminal report is drawn as one string from this position; HasMorePages is
          // not set, so text below the page edge is not printed.
          printString = _endOfDayText;
          e.Graphics.DrawString(printString, myFontDescriptionBold, Brushes.Black,
              iLeft, iTop);
          
        }
        catch (Exception ex)
        {
          Log.LogError(ex, "frmTouchMe.prntDayClose_PrintPage", true);
        }
      }

      private void lblDisplay_Click(object sender, System.EventArgs e)
      {
        this.lblDisplay.Visible = false;
      }

      private void ucCardsAndKeys1_IDNRChanged_1(object sender, IDNRChangedEventArgs e)
      {

      }

      /// <summary>
      /// Queues a print for every invoice id above zero in tInvoiceContact, one PrintInvoiceAsync
      /// call per row, without waiting for any of them.
      /// </summary>
      private void PrintAllInvoices()
      {
        string sql = "SELECT ID_Invoice FROM dbo.tInvoiceContact WHERE ID_Invoice>0";
        DataTable invoDt =  GlobalVars.DataBase.ExecuteGetDataTable(sql, DataBase.DatabaseType.LocaleDatabase);

        classes.Printing p = new Printing();
        foreach (DataRow _drInvo in invoDt.Rows)
        {
          long invoID = Convert.ToInt64(_drInvo["ID_invoice"]);
          p.PrintInvoiceAsync(invoID, null, 1, false);
        }

        
      }

      /// <summary>
      /// Pays the pending support amount to the current employee's card and records it. This runs
      /// only when an amount file path is configured and the employee's maxAmount is non-zero.
      /// </summary>
      private void GetMonthlySupport()
      {
        if (GlobalVars.Setting.AmountFilePath != null && GlobalVars.Setting.AmountFilePath.Length >0 )
        {
          if (Convert.ToDecimal(GlobalVars.Customer.EmployeeData["maxAmount"])!=0)
          {
            // The support amount is turned into hundredths and cut off by the int cast, so 12.345
            // becomes 1234; zero skips everything below.
            int iSupportAmount = (int)(GlobalVars.SQLCommand.SupportToPayOut(Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_Person"])) * 100);
            if (iSupportAmount != 0)
            {
              // The card balance before the change is kept in Billing so the credit display and
              // receipt can show both values.
              GlobalVars.Billing.PreviousAmountOnCard = ucCardsAndKeys1.Amount;

              string amountDescription = "Stützung";
              // With DBAmount, the balance is changed as a decimal on the control. Otherwise the
              // card itself is raised or lowered by the absolute amount in hundredths, so -500
              // calls decrease(500).
              if (GlobalVars.Setting.DBAmount)
              {
                ucCardsAndKeys1.Amount = ucCardsAndKeys1.Amount + (decimal)iSupportAmount / 100;
              }
              else
              {
                if (iSupportAmount > 0)
                  ucCardsAndKeys1.increase(iSupportAmount);
                else
                  ucCardsAndKeys1.decrease(-iSupportAmount);
              }

              DisplayCustomerCredit();

              int contactId = Convert.ToInt32(GlobalVars.Customer.EmployeeData["ID_Person"]);

              // OleDb binds "?" placeholders by position, so the parameters must be added in the
              // column order of the statement; the stored amount is the value in hundredths.
              OleDbCommand insertCommand = new OleDbCommand("INSERT INTO tContactAmount (ID_Contact,amount,cUser,IncreaseType) " +
              "SELECT ?, ?, ?, ?", GlobalVars.DataBase.Connection);
              insertCommand.Parameters.AddWithValue("@ID_Contact", contactId);
              insertCommand.Parameters.AddWithValue("@amount", iSupportAmount);
              insertCommand.Parameters.AddWithValue("@cUser", GlobalVars.Setting.DatabaseUser ?? string.Empty);
              insertCommand.Parameters.AddWithValue("@IncreaseType", amountDescription);
              insertCommand.ExecuteNonQuery();

              // Every unpaid support row of this contact is stamped as paid out now, not just the
              // rows behind this amount.
              OleDbCommand updateCommand = new OleDbCommand("UPDATE tSupportByFile SET PayOutdate=Now() WHERE ID_Contact=? AND PayOutDate IS NULL ", GlobalVars.DataBase.Connection);
              updateCommand.Parameters.AddWithValue("@ID_Contact", contactId);
              updateCommand.ExecuteNonQuery();

              // With transfer on, the pending-data flag is set, and for database-held balances
              // SetInactive and Action are called right after the booking.
              if (GlobalVars.Setting.Transfer && !GlobalVars.WebTransfer.DataToTransfer)
                GlobalVars.WebTransfer.DataToTransfer = true;
              if (GlobalVars.Setting.Transfer && GlobalVars.Setting.DBAmount)
              {
                GlobalVars.SetInactive();
                GlobalVars.Action();
              }

              // The receipt prompt appends its question to the configured booking message. Margins
              // are set from the print offsets before printing prntAmount.
              if (MessageBox.Show(GlobalVars.Setting.BookingMessage + "\nSoll ein Beleg gedruckt werden?", "Drucken", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
              {
                this.prntAmount.DefaultPageSettings.Margins.Left = GlobalVars.Setting.PrintLeft;
                this.prntAmount.DefaultPageSettings.Margins.Top = GlobalVars.Setting.PrintTop;
                this.prntAmount.Print();
              }
            }
          }
        }
      }

    }




}
