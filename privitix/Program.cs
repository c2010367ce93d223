/*
 * Starts the point-of-sale application. Main sets up logging and the local database, shows a
 * splash form, starts InitApplicationAsync on a worker thread and then runs the main web form on
 * the UI thread. The worker runs the startup sequence: single-instance lock, start notifications
 * and batch processes, settings import, activity and database-version checks, web and stock sync,
 * local data load, zero receipts and helper programs. It reports progress to the splash form
 * through helpers that marshal onto the UI thread. A failed check hides the splash, shows a
 * message and exits the process, and InitCompleted disposes the splash and sets
 * GlobalVars.DataLoaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using privitix.forms;
using privitix.classes;

namespace privitix
{
	class Program
	{
        /// <summary>
        /// Prefix for the per-POS lock file; CheckPrivitixAlreadyStarted appends Setting.POSNR to
        /// it.
        /// </summary>
        const string LOCK_FILE_CT = "CT_LOCK_FILE_";
        /// <summary>
        /// Created in Main before the worker starts; every SetStartForm helper and InitCompleted
        /// assume it is already assigned.
        /// </summary>
        static frmStartUp frmStart;

		/// <summary>
		/// Main form whose message loop keeps the process alive and also pumps the Invoke calls the
		/// worker sends to the splash form.
		/// </summary>
		static forms.frmWebTouch _webForm;

        /// <summary>
        /// Stays null until CheckPrivitixAlreadyStarted opens the exclusive handle, which is then
        /// held for the life of the process; a non-null value skips the check.
        /// </summary>
        static Stream ctLockFile = null;
        /// <summary>
        /// Copy of the command line; "-e" forces a settings import in GetNewSettings and "-a"
        /// forces a full web transfer in LoadWebDataAsync. It stays empty when args is null.
        /// </summary>
        static List<string> programArgs = new List<string>();

		[STAThread]
		static void Main(string[] args)
		{
            // Logging is set up first so every later step, including the database check, can write
            // to the log.
            Log.Setup();

			if(args != null)
                programArgs = args.ToList();

            // Only a command-set offline time that is still in the future is passed on; one at or
            // before now leaves the web transfer unchanged.
            if (Utils.OfflineModeSetByCommand() > DateTime.Now)
			{
				GlobalVars.WebTransfer.SetOffineModeTime(Utils.OfflineModeSetByCommand());
			}

            // The database must be valid before any setting is read; otherwise the process exits
            // with the current exit code before any form exists.
            var db = new classes.DatabaseSetup();
            if(!db.IsValid)
            {
                Environment.Exit(Environment.ExitCode);
                return;
            }

            // A RestaurantId of 0 triggers a settings import from the database before the settings
            // are used below.
            if (GlobalVars.Setting.RestaurantId == 0)
                GlobalVars.DataBase.ImportSettings();

            Log.LogInfo("Kassa Start", "Program");
            Log.TrackEventStart("Kassa Start");

            if (GlobalVars.Setting.TrainingModeIsActive)
                MessageBox.Show("KASSA IST IM TRAINIGSMODUS");

            // Showing the splash before the worker starts creates its window handle, so
            // InvokeRequired and Invoke in the helpers work once the worker calls them.
            frmStart = new frmStartUp();
            frmStart.Show();
            SetStartFormProgress(0);

			// Not awaited: the whole startup sequence runs on a pool thread while Application.Run
			// below blocks the UI thread.
			Task.Run(() => InitApplicationAsync());

			_webForm = new forms.frmWebTouch();
			Application.Run(_webForm);
		}
        /// <summary>
        /// When called off the UI thread, it calls itself again through Invoke; Invoke is
        /// synchronous, so the worker waits until the form is shown or hidden.
        /// </summary>
        static void SetStartFormVisibility(bool Visible)
        {
            if (frmStart.InvokeRequired)
            {
                var x = new Action(() => { SetStartFormVisibility(Visible); });
                frmStart.Invoke(x);
            }
            else
            {
                if (Visible)
                    frmStart.Show();
                else
                    frmStart.Hide();
            }
        }
        /// <summary>
        /// Uses the same self-invoking pattern; Focus and Refresh repaint the label at once,
        /// because the UI thread may be busy with the web form.
        /// </summary>
        static void SetStartFormLabelText(string LabelText)
        {
            if (frmStart.InvokeRequired)
            {
                var x = new Action(() => { SetStartFormLabelText(LabelText); });
                frmStart.Invoke(x);
            }
            else
            {
                frmStart.lblLoading.Text = LabelText;
                frmStart.Focus();
                frmStart.Refresh();
            }
        }
        /// <summary>
        /// The value must lie within pbLoad's Minimum and Maximum, or ProgressBar.Value throws; the
        /// startup sequence uses steps 0 to 11.
        /// </summary>
        static void SetStartFormProgress(int Progress)
        {
            if (frmStart.InvokeRequired)
            {
                var x = new Action(() => { SetStartFormProgress(Progress); });
                frmStart.Invoke(x);
            }
            else
            {
                frmStart.pbLoad.Value = Progress;
                frmStart.Focus();
                frmStart.Refresh();
            }
        }
        /// <summary>
        /// DataLoaded is set only if disposing the splash succeeds; an exception is logged and
        /// leaves DataLoaded unchanged.
        /// </summary>
        static void InitCompleted()
        {
            if (frmStart.InvokeRequired)
            {
                var x = new Action(() => { InitCompleted(); });
                frmStart.Invoke(x);
            }
            else
            {
                try
                {
                    frmStart.Dispose();
                    GlobalVars.DataLoaded = true;
                }
                catch (Exception ex)
                {
                    classes.Log.LogError(ex, "Program.InitCompleted", true);
                }
            }
        }

		/// <summary>
		/// The order matters: settings must be loaded and the activity and version checks passed
		/// before any data is fetched, and web data is synced before the local data set is loaded
		/// from it.
		/// </summary>
		static async Task InitApplicationAsync()
        {


			// NEUE ABPRÜFUNG
			await GlobalVars.WebTransfer.SetPosStarted();


			if (GlobalVars.Setting.PreventSleep)
				Utils.PreventSleep();

            // On a second instance this call exits the process instead of returning to the
            // sequence.
            CheckPrivitixAlreadyStarted();

            // The notification and the start batch are not awaited and run alongside the remaining
            // startup steps.
            RunStartNotificationAsync();
            RunStartProcessAsync();

			GlobalVars.WebTransfer.DownloadUpdater();
			// May exit the process itself; the IsLoaded check below also catches the case where no
			// import ran and nothing was loaded.
			GetNewSettings();

			if (!GlobalVars.Setting.IsLoaded)
            {
                SetStartFormVisibility(false);
                MessageBox.Show("Einstellungen können nicht geladen werden!\nÜberprüfen Sie die Einstellungen und Erreichbarkeit der Internetverbindung (" + classes.UserSettings.WebServiceUrl + ").\nDie Anwendung wird beendet", "Fehler in Anwendung/Datenbank", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Log.LogError("Einstellungen können nicht geladen werden!\nDie Anwendung wird beendet", "FormLoad", true);
                Environment.Exit(Environment.ExitCode);
                return;
            }

			// An inactive POS exits after a message, before any data is transferred.
			if (!GlobalVars.WebTransfer.IsActive())
			{
				SetStartFormVisibility(false);
				Utils.ShowMessage("KASSA ist inaktiv geschaltet","");
				Environment.Exit(Environment.ExitCode);
				return;
			}

			// A local database below CURRENT_MIN_DB_VERSION exits before the data load can touch
			// its schema.
			if (GlobalVars.Setting.DBVersion < GlobalVars.CURRENT_MIN_DB_VERSION)
			{
				SetStartFormVisibility(false);
				Utils.ShowMessage(Privitix.Languages.Resources.Error_DatabaseMinVersionRequired);
				Environment.Exit(Environment.ExitCode);
				return;
			}

			//Fiskaltrust restart
			if (GlobalVars.Setting.FiskalTrustRestart)
            {
                Log.TrackEventStart("Fiskaltrust.Restart");
                SetStartFormLabelText("Fiskaltrustdienst wird gestartet...");
                // Not awaited, so progress moves to 2 and the end event is logged while the
                // restart may still be running.
                RestartFiskaltrustAsync();
                SetStartFormProgress(2);
                Log.TrackEventEnd("Fiskaltrust.Restart", new Dictionary<string, string>() { { "-", "-" } });
            }

            //************************************ Webdaten synchronisieren ****************************
            SetStartFormLabelText("Daten werden abgerufen...");
			SetStartFormProgress(3);
			// Progress moves from 3 to 7 around the web sync; its errors are logged inside, and
			// startup continues.
			await LoadWebDataAsync();
			Cursor.Current = Cursors.AppStarting;
			SetStartFormProgress(7);

			SetStartFormLabelText("Daten werden geladen...");
			await LoadWebStockDataAsync();

			await LoadDataAsync();

			// Both zero receipts are created before SendZeroBillAsync runs, so the send covers
			// them; the send itself is not awaited.
			GlobalVars.Billing.CreateMonthlyZeroBill(false);
			GlobalVars.Billing.CreateZeroBill(Billing.ReceiptCase.Null);

			//Nullbelege senden
			GlobalVars.Billing.SendZeroBillAsync();
			//************************************ // Webdaten synchronisieren ****************************


			//************************************ Startprozesse ****************************
			SetStartFormProgress(8);
			SetStartFormLabelText("Weitere Anwendungen starten...");
			StartProcesses();

			SetStartFormProgress(9);
			Cursor.Current = Cursors.Default;
			//************************************ // Startprozesse ****************************


			//************************************ Abfragen und Berechnung beim Start ****************************
			SetStartFormProgress(10);
			// Taken after LoadDataAsync, so the last saved number reflects the freshly loaded
			// data.
			GlobalVars.Billing.LastSavedInvoiceNr = GlobalVars.Billing.LastInvoiceNumber;

            SetStartFormProgress(11);
			SetStartFormLabelText("Weitere Anwendungen starten...");
			// Signing of unsigned invoices runs on its own task and may still be working after the
			// splash closes.
			Task.Run(() => GlobalVars.Billing.SignAllInvoicesNotSigned());
            GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.TodoBoardCleanUp, DataBase.DatabaseType.LocaleDatabase, 30);

            Log.TrackEventEnd("Kassa Start", new Dictionary<string, string>() { { "start", "-" } });

            GlobalVars.Billing.CheckAndSetSignatureCardStateAsync();
			//************************************ //Abfragen und Berechnung beim Start ****************************
			Log.LogInfo("Kassa Start abgeschlossen", "Program");
            // The splash is disposed before the start warning, so the warning is not hidden behind
            // it.
            InitCompleted();

            if (GlobalVars.Setting.WarningOnStart)
                RunWarning();

        }

        static void RunWarning()
        {
            // Passes the configured warning text and MinWarningDuration straight to
            // Utils.ShowMessage.
            Utils.ShowMessage(GlobalVars.Setting.WarningMessage, null, MessageBoxButtons.OK, true, GlobalVars.Setting.MinWarningDuration);
        }


		/// <summary>
		/// A load error is shown to the user but not rethrown, so startup goes on with whatever was
		/// loaded.
		/// </summary>
		static async Task LoadDataAsync()
        {
            Log.LogInfo("LoadDataAsync", "Program");

            try
            {
                await GlobalVars.DataBase.LoadDataSetAsync();

                GlobalVars.DataBase.LoadCustomerRebateList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Privitix.Languages.Resources.Error_Message + " loaddata");
            }
        }

        /// <summary>
        /// Skipped, and returns true, when OpenTwice is set or a handle is already held. Otherwise
        /// it creates the lock file if it is missing and closes it, then opens it exclusively.
        /// </summary>
        static bool CheckPrivitixAlreadyStarted()
        {
            if (!GlobalVars.Setting.OpenTwice && ctLockFile == null)
            {
                try
                {
                    string fName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA\\" + LOCK_FILE_CT + GlobalVars.Setting.POSNR.ToString();
                    if (!File.Exists(fName))
                    {
                        ctLockFile = File.Create(fName);
                        ctLockFile.Close();
                        ctLockFile = null;
                    }

                    // FileShare.None keeps this handle exclusive for the rest of the process, so a
                    // second instance with the same POSNR fails here and lands in the catch. The
                    // path is per POS number, e.g. POSNR 3 uses CT_LOCK_FILE_3 under
                    // ApplicationData\SYNOVIA.
                    ctLockFile = File.Open(fName, FileMode.Open, FileAccess.Read, FileShare.None);
                }
                catch
                {
                    // The splash is hidden first so the error message is not covered by it.
                    if (frmStart != null)
                        SetStartFormVisibility(false);

                    // Exits after 10 × 1000 ms = 10 s even if the user never closes the message
                    // box below.
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(10 * 1000);
                        Environment.Exit(Environment.ExitCode);
                    });

                    Utils.ShowMessage("KASSA KANN NICHT mehrfach gestartet werden");
                    Environment.Exit(Environment.ExitCode);

                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// Posts a local notification with version, POSNR and restaurant description, then sends a
		/// similar message to the broker on a further task that is not awaited.
		/// </summary>
		static async Task RunStartNotificationAsync()
        {
            await Task.Run(() =>
            {
                GlobalVars.NotifyMessage("synovia kassa touch me" + GlobalVars.CURRENT_VERSION + "  gestartet.\nKassaNr.: " + GlobalVars.Setting.POSNR + " " + GlobalVars.Setting.RestaurantDesc);

                Task.Run(() => MessageBroker.SendMessage("synovia kassa " + GlobalVars.CURRENT_VERSION + "  gestartet.\nKassaNr.: " + GlobalVars.Setting.POSNR + " " + GlobalVars.Setting.RestaurantDesc, GlobalVars.Setting.MessageBrokerTimeToLiveSendApplicationStart));
            });
        }

		/// <summary>
		/// OnStartBatch is split on '\n' and each line has '\r' removed, so "a.exe\r\nb.exe" starts
		/// a.exe and then b.exe. One try wraps the loop, so the first failing line stops the lines
		/// after it.
		/// </summary>
		static async Task RunStartProcessAsync()
        {
            await Task.Run(async () =>
            {
                try
                {
                    if (GlobalVars.Setting.OnStartBatch != string.Empty)
                    {
                        //auflisten des OnStart Batches
                        string[] sProcs = GlobalVars.Setting.OnStartBatch.Split('\n');
                        for (int j = 0; j < sProcs.Length; j++)
                        {
							//WORKAROUND
							//wenn die waage nicht mehr anspricht
							//wird die Applikation neu gestartet 
							if (!System.Diagnostics.Debugger.IsAttached && sProcs[j].ToLower().Contains("wbvscaling"))
                                await KillProcess("SYNOVIAScaling");

                            //Prozess starten
                            System.Diagnostics.Process.Start(sProcs[j].Replace("\r", ""));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "Load.Startbatch", true);
                }
            });
        }

		/// <summary>
		/// The process list is taken before the task runs; one failing Kill is logged and skips the
		/// processes after it.
		/// </summary>
		static async Task KillProcess(string ProcessName)
        {
            System.Diagnostics.Process[] ps = System.Diagnostics.Process.GetProcessesByName(ProcessName);

            await Task.Run(() =>
            {
                try
                {
                    foreach (var p in ps)
                    {
                        p.Kill();
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "Program.KillProcess", true);
                }
            });
        }

		/// <summary>
		/// Imports only when connected and the settings are not loaded, have no or an old
		/// LastSettingUpdate, lack a RestaurantId, or "-e" was given. With FullTransferDays 7, an
		/// update 8 days old triggers an import.
		/// </summary>
		static void GetNewSettings()
        {
			if (GlobalVars.WebTransfer.IsConnected(true))
			{
				if (!GlobalVars.Setting.IsLoaded ||
					GlobalVars.Setting.LastSettingUpdate == null || GlobalVars.Setting.LastSettingUpdate < DateTime.Now.AddDays(-GlobalVars.Setting.FullTransferDays)
					|| GlobalVars.Setting.RestaurantId == 0 || programArgs.Contains("-e"))
				{
					SetStartFormLabelText("Einstellungen werden importiert...");
					SetStartFormProgress(1);

					GlobalVars.DataBase.ImportSettings();
                    GlobalVars.WebTransfer.GetPrintSettings(0);
                    GlobalVars.ResetSettings();
                    GlobalVars.Setting.IsLoaded = false;

                    //Wenn die Einstellungen nicht geladen wurden die Anwendung beenden
                    if (!GlobalVars.Setting.IsLoaded
                        || !(GlobalVars.Setting.LastSettingUpdate > DateTime.Now.AddMinutes(-10)))
                    {
                        SetStartFormVisibility(false);
                        MessageBox.Show("Einstellungen können nicht geladen werden!\nÜberprüfen Sie die Einstellungen"
                            + "\nStandortId: " + GlobalVars.Setting.RestaurantId + "\nPosNr: " + GlobalVars.Setting.POSNR
                            + "\nPos Id: " + GlobalVars.Setting.HardWareID
                            + "\nund Erreichbarkeit der Internetverbindung: " + classes.UserSettings.WebServiceUrl + ".\nDie Anwendung wird beendet", "Fehler in Einstellungen", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        // Answering Yes removes the stored settings before the exit.
                        if (MessageBox.Show("Möchten Sie die Einstellungen löschen?", "Fehler in Einstellungen", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                                            DialogResult.Yes)
                            GlobalVars.Setting.RemoveSettings();
                        Log.LogError("Einstellungen können nicht geladen werden!\nDie Anwendung wird beendet", "FormLoad", true);
                        Environment.Exit(Environment.ExitCode);
                        return;
                    }
                }
            }
        }

		/// <summary>
		/// The FiskalTrustRestart flag is checked again inside the task; exceptions from the
		/// restart are logged, not rethrown.
		/// </summary>
		static async Task RestartFiskaltrustAsync()
        {
            try
            {
                await Task.Run(() =>
                {
                    if (GlobalVars.Setting.FiskalTrustRestart)
                        classes.FiskalTrust.RestartService();
                });
            }
            catch (Exception ex)
            {
                classes.Log.LogError(ex, "Program.RestartFiskaltrustAsync", true);
            }
        }

		static async Task LoadWebDataAsync()
        {

            try
            {
							// A full transfer runs when LastFullTransfer is older than
							// FullTransferDays or "-a" was given; otherwise an incremental one
							// runs.
							if (GlobalVars.Setting.LastFullTransfer < DateTime.Now.AddDays(-GlobalVars.Setting.FullTransferDays) || programArgs.Contains("-a"))
						{
							await classes.GlobalVars.WebTransfer.GetDataAsync(true);
						}
						else
						{
							await classes.GlobalVars.WebTransfer.GetDataAsync(false);
						}

                
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Program.LoadWebDataAsync", true);
            }

        }

        /// <summary>
        /// Stock and sale data are each checked against their own last-full-transfer time with the
        /// same FullTransferDays limit; the export fetch is not awaited.
        /// </summary>
        static async Task LoadWebStockDataAsync()
        {
            Log.LogInfo("LoadWebStockDataAsync", "Program");

            try
            {
				//load sum tables
				if (GlobalVars.Setting.LastStockFullTransfer < DateTime.Now.AddDays(-GlobalVars.Setting.FullTransferDays))
					await GlobalVars.WebTransfer.GetStockDataAsync(true);
				else
                    await GlobalVars.WebTransfer.GetStockDataAsync(false);

				if (GlobalVars.Setting.LastSaleFullTransfer < DateTime.Now.AddDays(-GlobalVars.Setting.FullTransferDays))
					await GlobalVars.WebTransfer.GetSaleDataAsync(true);
					else
                        await GlobalVars.WebTransfer.GetSaleDataAsync(false);

                    // Runs after both stock and sale data, but its completion is not waited for.
                    GlobalVars.WebTransfer.GetExportDataAsync();
			}

            catch (Exception ex)
            {
                Log.LogError(ex, "Program.LoadWebStockDataAsync", true);
            }
        }

        /// <summary>
        /// Walks process slots 1 to 5 on a pool task; each slot has its own try, so a failure in
        /// one slot still lets the next one start.
        /// </summary>
        static async Task StartProcesses()
        {
            await Task.Run(async () =>
            {
                Log.LogInfo("StartProcesses", "Program");

                for (short i = 1; i <= 5; i++)
                {
                    try
                    {
                        //WORKAROUND
                        //wenn die waage nicht mehr anspricht
                        //wird die Applikation neu gestartet 
						if(!System.Diagnostics.Debugger.IsAttached)
						{
							// Outside a debugger, a slot whose name contains that marker first has
							// its running process killed, so the check below finds none and starts
							// it again.
							if (GlobalVars.Setting.ProcessName(i).ToLower().Contains("wbvscaling"))
								await KillProcess("SYNOVIAScaling");
						}

						// A slot starts only when its name is set and no process by that name is
						// running, so a restart does not launch duplicates.
						if (GlobalVars.Setting.ProcessName(i).Length > 0 &&
                            System.Diagnostics.Process.GetProcessesByName(GlobalVars.Setting.ProcessName(i)).Length == 0)
                        {
                            StartProcess(i);
                        }

                    }
                    catch { }

                }
            });

        }

        /// <summary>
        /// Starts the file from ProcessFileName(i) minimized; StartProcesses checks whether it is
        /// running by ProcessName(i), which is a different setting.
        /// </summary>
        static void StartProcess(Int16 i)
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                Log.LogInfo("StartProcess", "Program");

                process.EnableRaisingEvents = false;
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized;
                process.StartInfo.FileName = GlobalVars.Setting.ProcessFileName(i);
                process.Start();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Program.StartProcess", true);
            }
        }

    }
}
