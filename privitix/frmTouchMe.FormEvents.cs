/*
 * Runs the main form's startup sequence and handles a few system and billing events. The load
 * handler moves through a fixed order: it runs the configured start commands, imports settings
 * when they are stale, and checks activation, database version and forced updates. It then
 * restarts the fiscal service if configured and transfers data. Next it applies settings, layout,
 * buttons and data, starts the timers and the stock worker, and picks the first screen. The start
 * form's progress bar and label show each stage. The form stays hidden until data is in place. The
 * session, power and billing handlers are subscribed during load and react to logoff, unlock,
 * resume and billing errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.IO.Ports;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using privitix.classes;
using privitix.forms;
using Privitix.Languages;
using drawer;
using Infragistics.Win;
using Microsoft.Win32;
using System.Net.Http;
using System.Threading.Tasks;
using DataSetHelper;
using epsondisplay;
using QRCoder;

namespace privitix
{
    public partial class frmTouchMe : Form
    {
        #region  frmTouchMe - Ereignisse ( )

            private void frmTouchMe_Load(object sender, EventArgs e)
            {
                try
                {
                    try
                    {
                        // Each line of OnStartBatch is started as its own process, with carriage
                        // returns stripped so Windows line endings work. If any entry fails to
                        // start, the remaining entries are skipped, but the error is only logged
                        // and startup carries on.
                        if (GlobalVars.Setting.OnStartBatch!=string.Empty)
                        {
                            string[] arr = GlobalVars.Setting.OnStartBatch.Split('\n');
                            foreach (string s in arr)
                            {
                                System.Diagnostics.Process Proc = System.Diagnostics.Process.Start(s.Replace("\r","")); ;  
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        classes.Log.LogError(ex, "Load.Startbatch");

                    }

                    // Settings are re-imported when any of these hold: they were never loaded,
                    // they have no update time, the last update is older than FullTransferDays, or
                    // no restaurant id is set. For example, with FullTransferDays 7, an update
                    // from ten days ago triggers the import.
                    if (!GlobalVars.Setting.IsLoaded || GlobalVars.Setting.LastSettingUpdate == null || GlobalVars.Setting.LastSettingUpdate < DateTime.Now.AddDays(-GlobalVars.Setting.FullTransferDays) || GlobalVars.Setting.RestaurantId == 0)
                    {

                        GlobalVars.StartForm.lblLoading.Text = "Einstellungen werden importiert...";
                        GlobalVars.StartForm.pbLoad.Value = 1;
                        GlobalVars.StartForm.pbLoad.Refresh();
                        GlobalVars.StartForm.Focus();
                        // Imports the settings from the database first, then fetches the print
                        // settings from the web transfer.
                        GlobalVars.DataBase.ImportSettings();
                        GlobalVars.WebTransfer.GetPrintSettings();
                        GlobalVars.Setting.IsLoaded = false;
                        if (GlobalVars.Setting.IsLoaded && GlobalVars.Setting.LastSettingUpdate>DateTime.Now.AddMinutes(-10)) {
                            ExitPriviTix(true);
                            return;
                        }
                        if (!GlobalVars.Setting.IsLoaded)
                        {
                            GlobalVars.StartForm.Visible = false;
                            // Shows the values most often misconfigured (location, POS number,
                            // hardware id and service URL) so the user can check them before the
                            // application closes.
                            MessageBox.Show("Einstellungen können nicht geladen werden!\nÜberprüfen Sie die Einstellungen" +
                                            "\nStandortId: " + GlobalVars.Setting.RestaurantId +
                                            "\nPosNr: " + GlobalVars.Setting.POSNR +
                                            "\nPos Id: " + GlobalVars.Setting.HardWareID +
                                            "\nund Erreichbarkeit der Internetverbindung: " + UserSettings.WebServiceUrl + "." +
                                            "\nDie Anwendung wird beendet"
                                            , "Fehler in Einstellungen", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            
                            // Lets the user drop the stored settings so the next start does not
                            // reuse the same broken values.
                            if (MessageBox.Show("Möchten Sie die Einstellungen löschen?", "Fehler in Einstellungen", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                GlobalVars.Setting.RemoveSettings();
                            }
                            
                            Log.LogError("Einstellungen können nicht geladen werden!\nDie Anwendung wird beendet", "FormLoad", true);

                           
                            // Application.Exit does not end this method, so the return that
                            // follows keeps the rest of the startup from running.
                            Application.Exit();
                            return;
                        }
                    }

                   

                    // This second check also covers the path where no import happened but the
                    // stored settings were never marked as loaded.
                    if (!GlobalVars.Setting.IsLoaded)
                    {
                        GlobalVars.StartForm.Visible = false;
                        MessageBox.Show("Einstellungen können nicht geladen werden!" +
                                        "\nÜberprüfen Sie die Einstellungen und Erreichbarkeit der Internetverbindung (" + UserSettings.WebServiceUrl + ")." +
                                        "\nDie Anwendung wird beendet", 
                                        "Fehler in Anwendung/Datenbank", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Log.LogError("Einstellungen können nicht geladen werden!\nDie Anwendung wird beendet", "FormLoad", true);
                        Application.Exit();
                        return;
                    }

                    // A register switched to inactive on the server side is shut down before any
                    // data is loaded.
                    if (!GlobalVars.WebTransfer.IsActive())
                    {
                        GlobalVars.StartForm.Visible = false;

                        Utils.ShowMessage("KASSA ist inaktiv geschaltet", "");
                       
                        Application.Exit();
                        return;
                    }

                    // Databases with a version below 600 are refused; for example, 599 ends the
                    // application here.
                    if (GlobalVars.Setting.DBVersion < 600)
                    {
                        GlobalVars.StartForm.Visible = false;
                        Utils.ShowMessage(Resources.Error_DatabaseMinVersionRequired, "");

                        Application.Exit();
                        return;
                    }

                    // A pending ForceUpdate that names another version starts the update. If it
                    // equals "6.0.19", the update has already arrived, so the marker is cleared
                    // and completion is reported; for example, "6.0.20" runs RunUpdate, while
                    // "6.0.19" only resets the field.
                    if (!string.IsNullOrEmpty(GlobalVars.Setting.ForceUpdate) && GlobalVars.Setting.ForceUpdate != "6.0.19")
                    {
                        RunUpdate();
                    }
                    else if (!string.IsNullOrEmpty(GlobalVars.Setting.ForceUpdate))
                    {
                        GlobalVars.Setting.UpdateSettingInDatabase("ForceUpdate", "");
                        GlobalVars.WebTransfer.UpdateDone();
                    }


                    if (GlobalVars.Setting.FiskalTrustRestart)
                    {
                        Log.TrackEventStart("Fiskaltrust.Restart");
                        GlobalVars.StartForm.lblLoading.Text = "Fiskaltrustdienst wird gestartet...";
                        Application.DoEvents();
                        GlobalVars.StartForm.Refresh();
                        if (GlobalVars.Setting.FiskalTrustRestart)
                        {
                            FiskalTrust.RestartService();
                        }
                        GlobalVars.StartForm.pbLoad.Value = 2;
                        GlobalVars.StartForm.pbLoad.Refresh();
                        GlobalVars.StartForm.Focus();
                        

                        // The unlock and resume handlers, which restart the fiscal service again,
                        // are only registered when fiscal-service restarts are enabled.
                        SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged; ;
                        SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
                        Log.TrackEventEnd("Fiskaltrust.Restart", new Dictionary<string, string> { { "-", "-" } });

                    }
                    // The session-ending handler is registered whatever the settings, so an open
                    // sale can always veto logoff or shutdown.
                    SystemEvents.SessionEnding += SystemEvents_SessionEnding;;

                    Application.DoEvents();
                   
                    GlobalVars.StartForm.lblLoading.Text = "Daten werden abgerufen...";
                    GlobalVars.StartForm.pbLoad.Value = 3;
                    GlobalVars.StartForm.pbLoad.Refresh();
                    GlobalVars.StartForm.Focus();

                    // A full transfer runs when the last one is older than FullTransferDays. The
                    // existing controls are cleared first so they are rebuilt from the fresh data;
                    // otherwise only an incremental transfer is done.
                    if (GlobalVars.Setting.LastFullTransfer < DateTime.Now.AddDays(-GlobalVars.Setting.FullTransferDays))
                    {

                        ClearControls();
                        GlobalVars.WebTransfer.GetData(true);
                    }
                    else
                    {
                        GlobalVars.WebTransfer.GetData(false);
                    }

                    GlobalVars.StartForm.lblLoading.Text = "Einstellungen anwenden...";
                    GlobalVars.StartForm.pbLoad.Value = 4;
                    GlobalVars.StartForm.pbLoad.Refresh();
                    GlobalVars.StartForm.Focus();
                    // The order matters: settings are applied before the layout, and the layout
                    // before the buttons and data are created on it.
                    LoadSettings();
                    

                    GlobalVars.StartForm.lblLoading.Text = "Layout anwenden...";
                    GlobalVars.StartForm.pbLoad.Value = 5;
                    GlobalVars.StartForm.pbLoad.Refresh();
                    GlobalVars.StartForm.Focus();
                    SetupLayout();

                    
                    GlobalVars.StartForm.pbLoad.Value = 6;
                    GlobalVars.StartForm.pbLoad.Refresh();
                    GlobalVars.StartForm.Focus();
                    Cursor.Current = Cursors.AppStarting;
                    CreateButtons(1);

                    GlobalVars.StartForm.pbLoad.Value = 7;
                    GlobalVars.StartForm.pbLoad.Refresh();
                    GlobalVars.StartForm.lblLoading.Text = "Daten werden geladen...";
                    GlobalVars.StartForm.Focus();
                    LoadData();
                    // Runs the zero-bill creation, the monthly zero-bill creation and the
                    // zero-bill send once data is loaded and before the form becomes visible.
                    GlobalVars.Billing.CreateZeroBill(Billing.ReceiptCase.Null);
                    GlobalVars.Billing.CreateMonthlyZeroBill(false);
                    GlobalVars.Billing.SendZeroBill();
                    
                    GlobalVars.StartForm.pbLoad.Value = 8;
                    GlobalVars.StartForm.pbLoad.Refresh();
                    GlobalVars.StartForm.Focus();
                    GlobalVars.StartForm.lblLoading.Text = "Weitere Anwendungen starten...";
                    procStarted();
                    GlobalVars.StartForm.pbLoad.Value = 9;
                    GlobalVars.StartForm.pbLoad.Refresh();
                    GlobalVars.StartForm.Focus();
                    Cursor.Current = Cursors.Default;

                    GlobalVars.StartForm.pbLoad.Value = 10;
                    GlobalVars.StartForm.pbLoad.Refresh();
                    GlobalVars.StartForm.Focus();
                    GlobalVars.StartForm.Dispose();


                   
                    Visible = true;
                    timCED.Enabled = true;
                    if (GlobalVars.Setting.HC150 &&
                        GlobalVars.Setting.HC150ImportInterval > 0)
                    {
                        // HC150ImportInterval is given in minutes and converted to milliseconds;
                        // for example, 5 becomes 300000. The timer only starts when the HC150
                        // option is on and the interval is positive.
                        timCheckHC150.Interval = GlobalVars.Setting.HC150ImportInterval * 60000;
                        timCheckHC150.Enabled = true;
                    }
                    // ClearDisplayTime is assigned to the timer without any conversion.
                    timClearDisplay.Interval = GlobalVars.Setting.ClearDisplayTime;
                    timClearDisplay.Enabled = true;
                    timTransfer.Enabled = true;
                    if (GlobalVars.Setting.GetWebShopRouteIntervall > 0)
                    {
                        // The web shop route interval is in minutes, so 2 becomes 2 * 60 * 1000 =
                        // 120000 milliseconds; zero or negative leaves the timer off.
                        timTourDownLoad.Interval = GlobalVars.Setting.GetWebShopRouteIntervall * 60 *1000;
                        timTourDownLoad.Enabled = true;
                    }
                    // Seeds the last saved invoice number with the current last invoice number
                    // before any new sale is made.
                    GlobalVars.Billing.LastSavedInvoiceNr = GlobalVars.Billing.LastInvoiceNumber;
                    pcsFocus();

                    // The IsBusy check is needed because RunWorkerAsync throws when the worker is
                    // already running.
                    if (!wrkStock.IsBusy)
                    {
                        wrkStock.RunWorkerAsync();
                    }
                    SetButtonsVisibleState();

                    GlobalVars.StartForm.pbLoad.Value = 11;
                    GlobalVars.StartForm.pbLoad.Refresh();
                    GlobalVars.StartForm.Focus();

                    GlobalVars.StartForm.lblLoading.Text = "Weitere Anwendungen starten...";
                    procStarted();
                    // Signs any invoices still unsigned, then runs the to-do board cleanup on the
                    // local database.
                    GlobalVars.Billing.SignAllInvoicesNotSigned();
                    GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.TodoBoardCleanUp, DataBase.DatabaseType.LocaleDatabase);
                    // Only disposes the start form if it has not been disposed yet, since it may
                    // already be gone by this point.
                    if (!GlobalVars.StartForm.IsDisposed)
                    {
                        GlobalVars.StartForm.Dispose();
                    }

                   

               
                    Log.TrackEventEnd("Kassa Start", new Dictionary<string, string> { { "start", "-" } });

                    Lock();

                    // The signature card check runs on a worker thread and is not awaited, so
                    // startup does not wait for its result.
                    Task.Run(() =>
                    {
                        return GlobalVars.Billing.CheckAndSetSignatureCardState();
                    });
                    // Restores the cart contents, which the following checks read through
                    // SaleDataCount.
                    GlobalVars.Billing.RestoreCartData();
                    


                    // When a web touch URL is set, the web form takes over and this form is
                    // hidden. The return skips everything below, so _isLoaded, the main screen
                    // setup and the keyboard are never set up on this path.
                    if (!string.IsNullOrEmpty(GlobalVars.Setting.WebTouchUrl))
                    {
                        var _frmWebTouch = new forms.frmWebTouch();
                        _frmWebTouch.Show();
                        Hide();
                        return;
                    }

                    // With TableFirst and an empty cart, table selection opens first. A restored
                    // cart instead refreshes the buttons and the total; for example, 1234.5 shows
                    // as "1,234.50" under an English number format.
                    if (GlobalVars.Setting.TableFirst &&
                        GlobalVars.DataBase.SaleDataCount == 0)
                    {
                        StartSelectTable();
                    }
                    else if (GlobalVars.DataBase.SaleDataCount > 0)
                    {
                        SetButtonsVisibleState();
                        lblSum.Text = CalculateTotal().ToString("#,##0.00");
                    }

                    // In dispensing mode the category menu is hidden, the sales grid is disposed
                    // and the protocol link is set up instead.
                    if (GlobalVars.Setting.UseDispensingSystemIn)
                    {
                        uctmCategories.Visible = false;
                        ugtSell.Dispose();
                        InitEprotokoll();
                    }

                    // The display timers and the billing error handler are only wired up when web
                    // touch is off.
                    if (!GlobalVars.Setting.UseWebTouch)
                    {
                        Focus();
                        timCED.Elapsed += timCED_Elapsed;
                        timClearDisplay.Elapsed += timClearDisplay_Elapsed;
                        
                        GlobalVars.Billing.BillingErrorOccurred += Billing_BillingErrorOccurred;
                    }

                    // A mobile host gets the unsupported message and ExitPriviTix(false). The
                    // queue timer is then set to poll every 100 ms when a queue port is
                    // configured, otherwise at MobileQueueInterval.
                    if (GlobalVars.Setting.IsMobileHost)
                    {
                        Utils.ShowMessage("MOBILE KASSA WIRD MIT DIESER VERSION NICHT UNTERSTÜTZT");
                        ExitPriviTix(false);

                        if (GlobalVars.Setting.MobileQueuePort > 0)
                        {
                            timMobile.Interval = 100;
                        }
                        else
                        {
                            timMobile.Interval = GlobalVars.Setting.MobileQueueInterval;
                        }
                        timMobile.Enabled = true;
                        LockForMobile();
                    }


                    Log.LogInfo("Kassa Start abgeschlossen",Name);

                    // _isLoaded is set just before the main screen is built; the session-ending
                    // handler clears it again before exiting.
                    _isLoaded = true;
                    SetupMainScreen();

                    if (GlobalVars.Setting.WarningOnStart) {
                        RunWarning();
                    }

                    // Layout 5 starts on the kiosk start panel, with ShowMenuControl called with
                    // int.MinValue.
                    if (GlobalVars.Setting.LayoutID == 5)
                    {
                        pnlKioskStart.BringToFront();
                        ShowMenuControl(int.MinValue);
                    }

                    InitKeyboard();
                }
                catch (Exception ex) 
                {
                    // Startup errors are logged and shown to the user. The inner catch keeps a
                    // failure while reporting from escaping the load handler.
                    try
                    {
                        if (!GlobalVars.StartForm.IsDisposed)
                        {
                            GlobalVars.StartForm.Dispose();
                        }


                        Log.LogError(ex, "frmTouchMe_Load");

                        MessageBox.Show(ex.Message, Resources.Error_Message + "frmTouchMe_Load");
                    }
                    catch {}


                }
                finally
                {
                    // Whatever path was taken, the start form is disposed here if it still exists.
                    try
                    {
                        if (GlobalVars.StartForm!=null &&
                            !GlobalVars.StartForm.IsDisposed)
                        {
                            GlobalVars.StartForm.Dispose();
                        }
                    }
                    catch {}
                }
            }

        private void Billing_BillingErrorOccurred(object sender, MessageEventArgs e)
        {
            // Empty or null messages from billing are ignored, so only real error texts reach the
            // user.
            if (!string.IsNullOrEmpty(e.Message))
            {
                Utils.ShowMessage(e.Message, Resources.Error_Message);
            }
        }

        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            // While the cart holds sale data, cancelling the event asks Windows to stop logoff or
            // shutdown, so an open sale is not lost. Only an empty cart lets the application exit.
            if (GlobalVars.DataBase.SaleDataCount > 0)
            {
                e.Cancel = true;
                return;
            }

            _isLoaded = false;
            ExitPriviTix(false);
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            try
            {
                // After the session is unlocked the fiscal service is restarted. Other switch
                // reasons are ignored, and any error is logged rather than thrown.
                if (e.Reason == SessionSwitchReason.SessionUnlock)
                {
                    FiskalTrust.RestartService();
                }
            }
            catch (Exception exception)
            {
                Log.LogError(exception, this.Name + ".SystemEvents_SessionSwitch");
            }
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                // After the machine resumes from sleep the fiscal service is restarted. Other
                // power mode changes do nothing, and errors are logged.
                if (e.Mode == PowerModes.Resume)
                {
                    FiskalTrust.RestartService();
                }
            }
            catch (Exception exception)
            {
                Log.LogError(exception, this.Name + ".SystemEvents_PowerModeChanged");
            }
        }

        #endregion

        
        
    }
}
