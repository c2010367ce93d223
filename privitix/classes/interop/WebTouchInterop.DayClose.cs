/*
 * Runs the end-of-day close for the till and serves the related screens of the web view, which it
 * drives by invoking JavaScript calls. DayCloseAsync passes a series of gates, pushes pending
 * data, may hand over to a stock count in the web view, then writes the day-close record and
 * starts follow-up transfers. The instance fields _bStockChecked, _checkForDayClose,
 * _correctionBookings and _stockItemCorrectionDone carry the stock-count state between calls.
 * GetDayCloseData and GetUserDayCloseData fill tmpDayClose and tmpDayCloseData, which the print
 * helpers then read. The other methods handle shutdown and restart, invoice reprint and
 * cancellation, bill repetition and reloading data from the web transfer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web.UI;
using System.Windows.Forms;
using cardsandkeys;
using privitix.classes.entity;
using Privitix.Languages;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Z.Expressions;
using drawer;

namespace privitix.classes.interop
{
	public partial class WebTouchInterop
	{
		/// <summary>
		/// Returns early at each gate: a missing authorization bit (not checked for automatic
		/// runs), open tables while table booking is on, no invoices for the date, or a cancelled
		/// confirmation. The gate checks show no dialog for automatic runs. The outer catch clears
		/// both stock flags, so a failed run does not leave the next run treating the count as
		/// done.
		/// </summary>
		public async Task DayCloseAsync(DateTime DayCloseDate, bool IsAutoDayClose = false)
		{
			//Durchführung des Tagesabschlusses
			Log.LogInfo("DayClose", "Utils");
			try
			{
				_ = GlobalVars.Billing.LastSavedInvoiceNr;
				// Tests the bit with value 4 in the user's authorization mask. For example, a mask
				// of 6 (binary 110) passes and a mask of 3 (binary 011) is refused.
				if (((GlobalVars.Setting.UserAuthorization & 4L) == 0L) && !IsAutoDayClose)
				{
					Utils.ShowMessage(Resources.Error_NotPermitted);

					return;
				}
				else if ((GlobalVars.Setting.TableBooking && (GlobalVars.Billing.GetOpenTableCount(!GlobalVars.Setting.DayCloseWithOpenCustomer) > 0)))
				{
					if (!IsAutoDayClose)
					{
						MessageBox.Show(Resources.Msg_NoDayCloseBecauseOfOpenTable, "Anweisungsabbruch", MessageBoxButtons.OK, MessageBoxIcon.Hand);

						return;
					}

					// For automatic runs the refusal goes to the error log instead of a message
					// box.
					Log.LogError(Resources.Msg_NoDayCloseBecauseOfOpenTable, "AutoDayClose.OpenTables", true);
					return;
				}
				_showUserSales = false;
				// Invoices and other data are sent and open-table cleanup runs before the invoice
				// count for DayCloseDate is taken.
				await GlobalVars.WebTransfer.SendInvoicesAsync(0L);
				await GlobalVars.WebTransfer.SendDataAsync();
				GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.OpenTableCleanup, DataBase.DatabaseType.LocaleDatabase);				
				if ((GlobalVars.SQLCommand.DayCloseInvoiceCount(DayCloseDate) == 0))
				{
					if (!IsAutoDayClose) 
					{
						MessageBox.Show(Resources.Error_NoInvoicesForDayClose);
					}

					// Even with no invoices to close, PaymentControllDayClose still runs before
					// returning.
					PaymentControllDayClose(IsAutoDayClose);
					
					return;
				}

				if (GlobalVars.Setting.TableAssign) 
				{ 
					GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.AssignTableCleanup, DataBase.DatabaseType.LocaleDatabase); 
				}
				// The confirmation appears only for an interactive run whose status, cast to int,
				// is negative. A status of zero or more skips the prompt. If the prompt is
				// cancelled, this block is skipped, but the trailing steps of the inner try still
				// run: data is sent and tables are set closed.
				if ((IsAutoDayClose || ((int)GlobalVars.CurrentDayCloseStatus >= 0 || (Utils.ShowMessage(Resources.Msg_DoDayClose, "", MessageBoxButtons.OKCancel, false) == DialogResult.OK))))
				{
					ExportToNecta();
					// Stays -1 until the new record id is read back below.
					// SaveDayCloseToCashbookOnline ignores ids of zero or less.
					GlobalVars.CurrentDayClose = -1;
					// An interactive run with stock checking on, and no stock check done yet,
					// resets the correction state and opens the stock screen. It then marks the
					// status Started and returns. The correction list reset here is the one turned
					// into a bill further down.
					if ((!_bStockChecked && GlobalVars.Setting.CheckStockOnDayClose && !IsAutoDayClose))
					{

						_stockItemCorrectionDone = null;
						_correctionBookings = new List<StockCartItem>();
						_checkForDayClose = true;

						RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("openStock(true);"));
						

						GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Started;

						return;
					}
					// From here the stock check counts as done and the status is Succeed. Both are
					// the condition the inner try tests before it writes the close.
					_bStockChecked = true;

					GlobalVars.CurrentDayCloseStatus = GlobalVars.DayCloseStatus.Succeed;

					System.Threading.Thread.Sleep(100);
					if (!IsAutoDayClose)
					{
						// An interactive run takes the database clock as the close time. An
						// automatic run uses today's midnight plus DayCloseDelay minutes, so a
						// delay of 120 gives 02:00 today.
						DayCloseDate = Utils.DatabaseTime();
					}
					else
					{

						DayCloseDate = DateTime.Today.AddMinutes(GlobalVars.Setting.DayCloseDelay);
					}
				}
				try
				{
					// A day-close record is written only when both the stock flag and the Succeed
					// status hold. Otherwise only the trailing steps after this block run.
					if ((_bStockChecked && GlobalVars.CurrentDayCloseStatus == GlobalVars.DayCloseStatus.Succeed))
					{
						ShowMessageScreen();

						SetBillingButtonVisibility(1002, false);//Verstecken des Storniert btn
						// Each StockCartItem is added to a List<CartItem> and billed as one
						// correction bill. The close time is then re-read from the database after
						// that bill exists.
						if ((_correctionBookings != null) && (_correctionBookings.Count() > 0))
						{
							List<CartItem> source = new List<CartItem>();
							foreach (StockCartItem cartItem2 in _correctionBookings)
							{
								source.Add(cartItem2);
							}
							GlobalVars.Billing.CreateBillFromStockCorrection(source);
							System.Threading.Thread.Sleep(100);
							DayCloseDate = Utils.DatabaseTime();
						}
						ucCustomerCard.ClearAll();
						HideMessageScreen();
						// Shows the cancelled button again when the final total is zero but the
						// gross total is not.
						if ((GlobalVars.Billing.FinalTotal == 0M && GlobalVars.Billing.Total != 0.0M))
						{
							SetBillingButtonVisibility(1002, true); //Anzeigen des Storniert btn
						}

						GlobalVars.Locking.ResetLockTimer();
						SetButtonsVisibleState();
						// With ZeroBillOnDayClose set, a zero bill is created before the close
						// record is written.
						if ((GlobalVars.Setting.ZeroBillOnDayClose))
						{
							GlobalVars.Billing.ZeroBillRequired = 4707387510509010946L;
							GlobalVars.Billing.CreateZeroBill(Billing.ReceiptCase.Null);
						}
						// The SQL is built from the close time and the stock-correction result.
						// ExecuteScalar returns the new day-close id, which GetDayCloseData,
						// PrintDayClose and the cash book export read from CurrentDayClose. A
						// DBNull result makes Convert.ToInt32 throw, and the inner catch logs it.
						string str = GlobalVars.SQLCommand.CreateDayClose(DayCloseDate, _stockItemCorrectionDone);
						GlobalVars.CurrentDayClose = Convert.ToInt32(GlobalVars.DataBase.ExecuteScalar(str, DataBase.DatabaseType.LocaleDatabase));
						// Stays true until the finally block clears it.
						GlobalVars.Billing.RunningBill = true;

						SetMessageLabelText("Tagesabschluss wird verarbeitet...");
						await GlobalVars.WebTransfer.SendStockTakingsAsync();
						ucCustomerCard.DayClose();
						// Holds only the id and date here. GetDayCloseData later adds the rows and
						// the tip to this object.
						tmpDayClose = new DayClose
						{
							Id = GlobalVars.CurrentDayClose,
							Date = DayCloseDate
						};
                        if (!IsAutoDayClose)
                        {
                            // The page is opened after tmpDayClose is set, because GetDayCloseData
                            // reads it.
                            RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs("openDayClose();"));
                        }                        

						SaveDayCloseToCashbookOnline(GlobalVars.CurrentDayClose);
						GlobalVars.WebTransfer.BackupRKSVJsonAsync();
						PaymentControllDayClose(IsAutoDayClose);
						GlobalVars.WebTransfer.CreateTransferAfterDayClose();
						MessageBroker.SendMessage($"{GlobalVars.Setting.DatabaseUser}&#10132;Tagesabschluss auf KassaNr.:{GlobalVars.Setting.POSNR.ToString()} um {DateTime.Now.ToString("dd.MM HH:mm")}", GlobalVars.Setting.MessageBrokerTimeToLiveSendDayClose);
					}
					// These steps run whether or not a close record was written: the POS goes
					// inactive, the bon number is reset, data is sent, the flags are cleared and
					// tables are set closed. Assignments are also cleared when table assignment is
					// on.
					GlobalVars.SetInactive();
					GlobalVars.Billing.ResetLastBonNrAsync();
					await GlobalVars.WebTransfer.SendDataAsync();
					_bStockChecked = false;
					_checkForDayClose = false;
					GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.SetTablesClosed, DataBase.DatabaseType.LocaleDatabase);
					if (GlobalVars.Setting.TableAssign) 
					{
						GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.ClearAssignments, DataBase.DatabaseType.LocaleDatabase);
					}			
				}
				catch (Exception exception2)
				{
					Log.LogError(exception2, "WebTouchInterop.DayClose", true);
				}
				finally
				{
					// Clears the running-bill state and both flags on every exit from the inner
					// block, including after an exception.
					GlobalVars.Billing.RunningBill = false;
					_bStockChecked = false;
					_checkForDayClose = false;
				}
			}
			catch (Exception exception3)
			{
				Log.LogError(exception3, "WebTouchInterop.DayClose", true);
				_bStockChecked = false;
				_checkForDayClose = false;
			}
		}

		/// <summary>
		/// Stops with a message when the current user has no open invoices. Otherwise
		/// GetUserDayCloseData fills and sends the data first. The page is then opened with the
		/// user name and the current time formatted as dd.MM.yyyy HH:mm.
		/// </summary>
		public  void GetUserOpenDayCloseData()
		{
			//Anzeige des Userverkaufs
			try
			{
				GlobalVars.Action();
				if ((GlobalVars.SQLCommand.UserOpenDayCloseInvoiceCount() == 0))
				{
					MessageBox.Show(Resources.Error_NoInvoicesForDayClose);
					return;
				}
				GetUserDayCloseData();
				GlobalVars.Action();
			
				RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"openUserDayClose('{GlobalVars.CurrentUser.UserName}','{DateTime.Now.ToString("dd.MM.yyyy HH:mm")}');"));
			}
			catch (Exception exception1)
			{
				Log.LogError(exception1, "WebTouchInterop.GetUserOpenDayCloseData", true);
			}
		}

		/// <summary>
		/// Works in one of two modes, chosen by _showUserSales. In close mode it loads the data set
		/// for CurrentDayClose from the local database and reuses the tmpDayClose that
		/// DayCloseAsync created. In user mode it builds a new DayClose from the transfer database.
		/// DayCloseAsync sets _showUserSales to false, so a close always reports in close mode.
		/// </summary>
		public void GetDayCloseData()
		{
			try
			{
				
				if (!_showUserSales)
				{
					tmpDayCloseData = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.GetDayClose(GlobalVars.CurrentDayClose), DataBase.DatabaseType.LocaleDatabase);
					try
					{
						// The tip is set only when the scalar is not null, not DBNull and not
						// zero. A failure here is logged without stopping the report.
						object obj = GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.GetDayCloseTip(GlobalVars.CurrentDayClose), DataBase.DatabaseType.LocaleDatabase);
						if ((obj != null & Convert.IsDBNull(obj) == false && Convert.ToDecimal(obj) != 0.0M))
						{
							tmpDayClose.Tip = Convert.ToDecimal(obj);
						}
					}
					catch (Exception exception) 
					{
						Log.LogError(exception, "WebTouchInterop.GetDayCloseData", true);
					}
					// Close mode needs tmpDayClose to exist already. If it is null, this throws
					// and the outer catch logs it.
					tmpDayClose.IsUserData = false;
				}
				else
				{
					tmpDayClose = new DayClose();
					tmpDayClose.IsUserData = true;
					tmpDayCloseData = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.GetUserDayClose(), DataBase.DatabaseType.TransferDatabase);
				}

				tmpDayClose.DayCloseDataList.Clear();
				
				// Only the first table becomes report rows. PrintDayClose reads the second table
				// for the rebate total.
				foreach (DataRow dataRow in tmpDayCloseData.Tables[0].Rows)
				{
					tmpDayClose.DayCloseDataList.Add(new DayCloseData(dataRow, _showUserSales));
				}
				
				if (!_showUserSales && GlobalVars.Setting.PrintDayClose)
				{
					// Printing is started without waiting for it, so the page gets its data at
					// once.
					Task.Run(async () =>
					{
						await PrintDayClose();
					});
				}

				// With HideDayClose set, the close report closes the modal instead of sending
				// data. User sales are always sent.
				if (!_showUserSales && GlobalVars.Setting.HideDayClose)
				{
					RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"CloseModalDialog();"));
				}
				else
				{
					string json = JsonConvert.SerializeObject(tmpDayClose, _jsonSerializerSettings);
					RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"setDayCloseData({json});"));
				}
			}
			catch (Exception exception3)
			{
				Log.LogError(exception3, "WebTouchInterop.GetDayCloseData", true);
			}
		}
		/// <summary>
		/// Produces no output when no user is logged in. Each row is tagged with the current user
		/// name.
		/// </summary>
		public void GetUserDayCloseData()
		{
			//Hier wird die Tagesabschlussseite mit Informationen zum aktuellen User befüllt
			try
			{
				if (GlobalVars.CurrentUser == null)
				{
					return;
				}
				tmpDayClose = new DayClose();
				tmpDayCloseData = GlobalVars.DataBase.ExecuteGetDataSet(GlobalVars.SQLCommand.GetUserOpenDayClose(), DataBase.DatabaseType.LocaleDatabase);
				tmpDayClose.IsUserData = true;

				tmpDayClose.DayCloseDataList.Clear();
				foreach (DataRow dataRow in tmpDayCloseData.Tables[0].Rows)
				{
					tmpDayClose.DayCloseDataList.Add(new DayCloseData(dataRow, _showUserSales, GlobalVars.CurrentUser.UserName));
				}
				// Prints only when there are more than two rows or the payment amounts do not sum
				// to zero. For example, two rows totalling 0 print nothing, while any three rows
				// print.
				if((tmpDayClose.DayCloseDataList.Count > 2) || (tmpDayClose.DayCloseDataList.Sum(q=> q.PaymentAmount) != 0))
				{
					Task.Run(async () =>
					{
						await PrintUserDayClose();
					});
				}
				
				string json = JsonConvert.SerializeObject(tmpDayClose, _jsonSerializerSettings);
				RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"setDayCloseData({json});"));	
			}
			catch (Exception exception3)
			{
				Log.LogError(exception3, "WebTouchInterop.GetUserDayCloseData", true);
			}
		}
		/// <summary>
		/// Prints whatever tmpDayCloseData currently holds, using the current _showUserSales mode.
		/// The task is not awaited, so this catch only sees errors in starting it.
		/// </summary>
		public void PrintMyTotals()
		{
			//Person PC Summen ausdrucken
			try
			{                                
				Task.Run(async () => {
	                await PrintDayClose();
	            });
				

			}
			catch (Exception exception)
			{
				Log.LogError(exception, "WebTouchInterop.PrintMyTotals", true);
			}
			
		}

		/// <summary>
		/// Prints on a worker thread, and errors are logged rather than rethrown to the caller.
		/// </summary>
		private async Task PrintDayClose()
		{
			//Druck Tagesabchluss
			try
			{
				// Table 0 is copied, so the printer works on its own table. GivenRebateTotal comes
				// from the first row of table 1 only when that table exists, has rows and the
				// value is not DBNull.
				await Task.Run(() =>
				{
					Printing printing = new Printing
					{
						DetailData = tmpDayCloseData.Tables[0].Copy()
					};
					printing.AddStringToKnow("DayCloseId", GlobalVars.CurrentDayClose.ToString());
					if ((tmpDayCloseData.Tables.Count > 1 && tmpDayCloseData.Tables[1].Rows.Count > 0) && !Convert.IsDBNull(tmpDayCloseData.Tables[1].Rows[0]["GivenRebateTotal"]))
					{
						printing.GivenRebateTotal = Convert.ToDecimal(tmpDayCloseData.Tables[1].Rows[0]["GivenRebateTotal"]);
					}
					printing.PrintDayClose(GlobalVars.Setting.PrinterName, _showUserSales);
				});
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "frmDayCloseInfo.PrintDayClose", true);
			}
		}

		/// <summary>
		/// Reads CurrentUser when the print task runs, so a user must still be logged in at that
		/// point.
		/// </summary>
		private async Task PrintUserDayClose()
		{
			//Druck Userverkauf
			try
			{
				await Task.Run(() =>
				{
					Printing printing = new Printing
					{
						DetailData = tmpDayCloseData.Tables[0].Copy()
					};
					printing.AddStringToKnow("UserName", GlobalVars.CurrentUser.UserName);
					printing.PrintUserDayClose();
				});
			}
			catch (Exception ex)
			{
				Log.LogError(ex, "frmDayCloseInfo.PrintUserDayClose", true);
			}
		}

		/// <summary>
		/// After OK, starts the updater executable from the startup folder and ends the process at
		/// once. None of the shutdown steps of ExitPriviTixAsync run on this path.
		/// </summary>
		public void UpdateApplication()
		{
			//PriviTix Updaten
			if ((Utils.ShowMessage(Resources.Msg_UpdateApplication, "", MessageBoxButtons.OK, false) == DialogResult.OK))
			{
				new Process
				{
					EnableRaisingEvents = false,
					StartInfo = 
					{
                        WindowStyle = ProcessWindowStyle.Normal, 
                        FileName = (Application.StartupPath + "\\PriviTixUpdater.exe")
                    }
				}.Start();
				Environment.Exit(Environment.ExitCode);
			}
		}

		/// <summary>
		/// Does nothing unless lock_cashier is set, and refuses while the cart holds items.
		/// Otherwise it clears the user and switches the table view before and after telling the
		/// page to log out.
		/// </summary>
		public void LogOut()
		{
			try
			{
				if (!GlobalVars.Setting.lock_cashier) { return; }

				if(GlobalVars.Billing.CurrentCart.ItemCount > 0)
				{
					Utils.ShowMessage("Es sind PRodukte gebucht!\nSie können nich abgemeldet werden!");
					return;
				}

				GlobalVars.CurrentUser = null;
				_currentTableView = TableView.View;

				string js = "logOutUser();";
				RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs(js));

				_currentTableView = TableView.View;

            }
			catch (Exception exception)
			{
				Log.LogError(exception, "Utils.LogOut", true);
			}
		}

		/// <summary>
		/// Runs only with the interface setting on. Files are posted only with a valid session, and
		/// logout runs whenever an export file was created.
		/// </summary>
		private void ExportToNecta()
		{
			//hier wird am Ende des Tagesabschlusses auch noch der Necta-Interface-Teil durchgeführt.
			try
			{
				if (GlobalVars.Setting.UseNectaInterface)
				{
					SetMessageLabelText("Nectaexport wird verarbeitet...");
					ShowMessageScreen();
					NectaWebInterface nectaWebInterface = new NectaWebInterface();
					nectaWebInterface.CreateExportFile();
					if (nectaWebInterface.ExportFileExists)
					{
						nectaWebInterface.Login(GlobalVars.Setting.NectaClient, GlobalVars.Setting.NectaUser, GlobalVars.Setting.NectaPassword, GlobalVars.Setting.NectaLanguage);
						if (nectaWebInterface.HasValidSession())
						{
							// The last import timestamp is remembered before posting. Any later
							// value means the remote side has imported the files.
							DateTime dateTime = Convert.ToDateTime(nectaWebInterface.GetLastCashImportTimestamp());
							DateTime tsNectaExportData = DateTime.Now;
							nectaWebInterface.PostExportFiles();
							// Waits 15 seconds, then polls every 15 seconds until the timestamp
							// moves or NectaMaxTransferSeconds has passed since posting. With a
							// 60-second limit, the loop gives up at about 75 seconds with a
							// message box. The calling thread is blocked while it waits.
							if (nectaWebInterface.FileExportCount > 0 && GlobalVars.Setting.NectaStockUpdate)
							{
								Thread.Sleep(15000);
								while (dateTime >= Convert.ToDateTime(nectaWebInterface.GetLastCashImportTimestamp()))
								{
									if ((DateTime.Now - tsNectaExportData).TotalSeconds > GlobalVars.Setting.NectaMaxTransferSeconds)
									{
										MessageBox.Show("Der Necta Transfer wurde nicht\nim Zeitrahmen bestätigt!", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
										break;
									}
									Thread.Sleep(15000);
								}
							}
						}
						nectaWebInterface.Logout();
					}
				}
			}
			catch (Exception exception)
			{
				Log.LogError(exception, "Utils.ExportToNecta", true);
			}
		}

		/// <summary>
		/// The three downloads start together. DataBase.CleanUp runs while they are in flight, and
		/// all three are awaited before the data set is reloaded. If any step throws, the catch
		/// logs it and DataLoaded stays false.
		/// </summary>
		public async Task GetDataFromWebAsync(bool allData)
		{
			try
			{
				GlobalVars.SetInactive();
				GlobalVars.DataLoaded = false;
				Task getPrivitixTask = GlobalVars.WebTransfer.GetDataAsync(allData);
				Task getSaleTask = GlobalVars.WebTransfer.GetStockDataAsync(allData);
				Task getSaleDataTask = GlobalVars.WebTransfer.GetSaleDataAsync(allData);
				GlobalVars.DataBase.CleanUp();
				await Task.WhenAll(new Task[]
				{
					getPrivitixTask,
					getSaleTask,
					getSaleDataTask
				});
				await GlobalVars.DataBase.LoadDataSetAsync();
				GlobalVars.DataBase.LoadCustomerRebateList();
				GlobalVars.DataLoaded = true;
				GlobalVars.Billing.SetDataReloaded();
			}
			catch (Exception exception)
			{
				Log.LogError(exception, "WebTouchInterop.GetDataFromWebAsync", true);
			}
		}

		/// <summary>
		/// Returns silently while SaleDataCount is above zero. Open tables block closing unless
		/// AllowClosingOnOpenTables is set. The mobile-server confirmation is asked only when not
		/// restarting. On an error, a message is shown and the application stays open.
		/// </summary>
		public async Task ExitPriviTixAsync(bool Restart)
		{
			//Hier wird die Kasse sauber beendet mit allen nötigen Sicherungen, Anmeldungen, etc.
			try
			{
				if (GlobalVars.DataBase.SaleDataCount > 0) { return; }
				if (GlobalVars.Setting.TableBooking && !GlobalVars.Setting.AllowClosingOnOpenTables)
				{
					if (GlobalVars.Billing.GetOpenTableCount(true) > 0)
					{
						Utils.ShowMessage("Es gibt noch offene Tische. Die Kassa kann nicht geschlossen werden, bzw. kann kein Kassaabaschluss durchgeführt werden. Bitte rechnen Sie jene ab.", "Anweisungsabbruch", MessageBoxButtons.OK, true, 0);
						return;
					}
				}
				if (!Restart && GlobalVars.Setting.IsMobileHost)
				{
					if (Utils.ShowMessage("Wollen Sie den MOBILER SERVER wirklich beenden!", "", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
					{
						return;
					}
				}
				if (GlobalVars.Setting.IsMobileHost && mobileOrder != null)
				{
					mobileOrder.Close();
				}
				// The cart is backed up and tables unlocked before the final send, so the transfer
				// includes that state.
				await GlobalVars.Billing.BackupCartData();
				await Task.Run(delegate
				{
					GlobalVars.Billing.UnlockOpenTables();
				});
				ChangeScreen(MainScreens.Messages);
				SetMessageLabelText("Daten werden übertragen...");
				await GlobalVars.WebTransfer.SendDataAsync();
				try
				{
					GlobalVars.CloseInfoForm();
				}
				catch{}
				ExitPriviTixFinal(Restart);
			}
			catch (Exception exception22)
			{
				Log.LogError(exception22, "frmTouchMe.ucButtons_Clicked5", true);
				MessageBox.Show(exception22.Message, Resources.Error_Message + " Fehler beim Beenden");
			}
		}

		/// <summary>
		/// Each line of OnCloseBatch, with carriage returns removed, is started as a process. For
		/// example, "a.bat\r\nb.bat" starts a.bat and then b.bat. The catch sits outside the loop,
		/// so a failing line, such as an empty trailing one, skips all lines after it.
		/// </summary>
		private void ExitPriviTixFinal(bool Restart)
		{
			//Wird am Ende des Beendens zum Ausführen von, von der Push-SW vorgegebenen Files verwendet.
			try
			{
				string onCloseBatch = GlobalVars.Setting.OnCloseBatch;
				if (onCloseBatch != string.Empty)
				{
					string[] array = onCloseBatch.Split(Convert.ToChar("\n"));
					int num = 0;
					while (num < array.Length)
					{
						string path = array[num];
						Process.Start(path.Replace("\r", ""));
						checked
						{
							num++;
						}
					}
				}
			}
			catch (Exception exception)
			{
				Log.LogError(exception, "ExitPriviTix.Batch", true);
			}
			_isLoaded = false;
			SetMessageLabelText("Die Kassa wird beendet...\nRechnen Sie mit dem Besten...");
			CleanUp();
			GlobalVars.Close();
			// The restarter executable next to the running executable receives the process id and
			// executable path. A restart falls back to Application.Restart when the restarter is
			// missing. A plain exit disconnects the broker and passes -q to the restarter when it
			// exists.
			Process proCurrentProcess = Process.GetCurrentProcess();
			string restarterProcessCodeName = proCurrentProcess.Id.ToString();
			string restarterProcessPath = proCurrentProcess.MainModule.FileName;
			string restarterProgramPath = new FileInfo(restarterProcessPath).DirectoryName + "\\PriviTixRestarter.exe";
			if (Restart)
			{
				if(System.IO.File.Exists(restarterProgramPath))
				{
					Process.Start(restarterProgramPath, restarterProcessCodeName + " " + restarterProcessPath);
	                Environment.Exit(Environment.ExitCode);
				}
				else
				{
					Application.Restart();
				}
				
			}
			else
			{
				MessageBroker.DisConnect();

				if (System.IO.File.Exists(restarterProgramPath))
				{
					Process.Start(restarterProgramPath, restarterProcessCodeName + " " + restarterProcessPath + " -q");
				}

				Environment.Exit(Environment.ExitCode);
			}
		}
		/// <summary>
		/// All steps share one try, so a failure stops the remaining steps, including the log
		/// flush. The automatic day close runs after the timers stop and before payment and billing
		/// are closed.
		/// </summary>
		private void CleanUp()
		{
            //Ausführung bei der Beendigung der Kasse
			try
			{
				_isLoaded = false;
				GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.ClearTableBookingHistory, DataBase.DatabaseType.LocaleDatabase);
				GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.ClearTableOpens, DataBase.DatabaseType.LocaleDatabase);
				GlobalVars.WebTransfer.SetPosClosed();
				GlobalVars.CloseInfoForm();
				StopAllTimers();
				DoAutoDayClose();
				ClosePaymentControll();
				if (_ucLogin != null)
				{
					_ucLogin.Close(true);
				}
				GlobalVars.Billing.SetTableClosed(-1);
				GlobalVars.Billing.Close();
				Task.Run(() =>
					MessageBroker.SendMessage("synovia kassa " + GlobalVars.CURRENT_VERSION + "  wird beendet.\nKassaNr.: " + GlobalVars.Setting.POSNR.ToString() + " " + GlobalVars.Setting.RestaurantDesc
					, GlobalVars.Setting.MessageBrokerTimeToLiveSendApplicationClose));
				GlobalVars.SetInactive();
				// A cart that still holds items is saved as a cancelled order. The employee
				// contact id is passed when a customer exists, and null otherwise.
				if (GlobalVars.Billing.CurrentCart != null)
				{
					if(GlobalVars.Billing.CurrentCart.ItemCount > 0)
					{
						if (GlobalVars.Customer.Exists)
						{
							GlobalVars.SQLCommand.SaveCancelledOrder(GlobalVars.Billing.CurrentCart, GlobalVars.Customer.EmployeeData["ID_Contact"].ToString(), GlobalVars.Billing.Loss);
						}
						else
						{
							GlobalVars.SQLCommand.SaveCancelledOrder(GlobalVars.Billing.CurrentCart, null, GlobalVars.Billing.Loss);
						}
					}
				}
				Log.Flush();
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			catch (Exception exception)
			{
				Log.LogError(exception, "WebTouchInterop.CleanUp", true);
			}
		}

		/// <summary>
		/// Values above MaxBillRepeats show a message and leave BillRepeater unchanged. Values
		/// above 1 need confirmation, and anything else, or a disposed dialog, sets 1. With a
		/// maximum of 10: 12 shows the message, 5 with OK sets 5, and 5 with Cancel sets 1.
		/// </summary>
		public void BillRepeater()
		{
            //Anzahl der Rechnungen, welche wiederholt werden sollen festlegen bzw Ausführung
			try
			{

                frmNumber numDlg = new frmNumber();
				numDlg.ProductText = null;
				numDlg.HasPrice = false;

				numDlg.ShowDialog();

                if (!numDlg.IsDisposed)
                {
                    int Pieces = (int)numDlg.Pieces;
                    if (Pieces > GlobalVars.Setting.MaxBillRepeats)
                    {
                        Utils.ShowMessage("Es können nicht mehr als\n<pieces/> Rechnungen wiederholt werden".Replace("<pieces/>" , GlobalVars.Setting.MaxBillRepeats.ToString()));
                    }
                    else
                    {
                        if(Pieces > 1 &&  Utils.ShowMessage("Wollen Sie die nächste Rechnung\n<pieces/> mal erstellen?".Replace("<pieces/>", Pieces.ToString()) , "", MessageBoxButtons.OKCancel, false) == DialogResult.OK)
                        {
                            GlobalVars.Billing.BillRepeater = (int)numDlg.Pieces;
                        }
                        else
                        {
                            GlobalVars.Billing.BillRepeater = 1;
                        }
                    }
                }
                else 
				{
					GlobalVars.Billing.BillRepeater = 1;
				}
			}
			catch (Exception exception)
			{
				Log.LogError(exception, "WebTouchInterop.BillRepeater", true);
			}
		}
        /// <summary>
        /// Each result row becomes an Invoice, and the whole list is sent to the page as JSON.
        /// </summary>
        public void GetInvoicePrintList(string Filter , bool IsCancelAble = false)
        {
            try
            {
                List<Invoice> invoiceList = new List<Invoice>();

                string invoiceQuery = GlobalVars.SQLCommand.InvoiceList(Filter, IsCancelAble);
                DataTable invoiceTable = GlobalVars.DataBase.ExecuteGetDataTable(invoiceQuery, DataBase.DatabaseType.LocaleDatabase);

                foreach (DataRow invoiceRow in invoiceTable.Rows)
                {
                    invoiceList.Add(new Invoice(invoiceRow));
				}

                string json = JsonConvert.SerializeObject(invoiceList, _jsonSerializerSettings);

				RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"renderInvoicePrintList({json});"));

            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetInvoicePrintList", true);
            }
        }
        /// <summary>
        /// One script stores the items and then renders them, so the page renders the freshly set
        /// list.
        /// </summary>
        public void GetInvoiceItems(long InvoiceId)
        {
            try
            {
                DataTable items = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.InvoicePrint(InvoiceId), DataBase.DatabaseType.LocaleDatabase);

                List<InvoiceItem> invoiceList = new List<InvoiceItem>();
                foreach (DataRow invoiceRow in items.Rows)
                {
                    invoiceList.Add(new InvoiceItem(invoiceRow));
                }
                string json = JsonConvert.SerializeObject(invoiceList, _jsonSerializerSettings);
				RunJavaScriptOnWebView.Invoke(this, new InteropEventArgs($"setInvoiceItems({json});renderInvoicePrintItems();"));
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.GetInvoiceItems", true);
            }
        }
        /// <summary>
        /// Printing runs in a task that is not awaited, so errors inside it do not reach this
        /// catch.
        /// </summary>
        public void PrintInvoice(long InvoiceId, string PrinterName)
        {
            Printing _invoiceprint;
            try
            {
                _invoiceprint = new Printing();
                _invoiceprint.TerminalSignature = true;


                Task.Run(async () => 
                {
                    await _invoiceprint.PrintInvoiceAsync(InvoiceId, PrinterName, 1, false);
                });
                
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.PrintInvoice", true);
            }
        }
        public void CancelInvoice(long InvoiceId)
        {
            try
            {
                Invoice invoice = null;
                // The id is used as the list filter, but only the row whose ID_Invoice equals it
                // exactly is kept.
                string invoiceQuery = GlobalVars.SQLCommand.InvoiceList(InvoiceId.ToString(), false);
                DataTable invoiceTable = GlobalVars.DataBase.ExecuteGetDataTable(invoiceQuery, DataBase.DatabaseType.LocaleDatabase);

                foreach (DataRow invoiceRow in invoiceTable.Rows)
                {
                    if (Convert.ToInt64(invoiceRow["ID_Invoice"]) == InvoiceId)
                    {
                        invoice = new Invoice(invoiceRow);
                    }
                }
                if (invoice != null)
                {
                    // The message names where the invoice is booked back to. That is its table
                    // when set and not "0", otherwise its customer when set, otherwise
                    // InvoiceCancelTableNr. Cancel is the default button.
                    if (MessageBox.Show((string.IsNullOrWhiteSpace(invoice.Table) || invoice.Table == "0" ? 
		                        (string.IsNullOrWhiteSpace(invoice.Customer) ? "Rechnung: " + InvoiceId.ToString() + " wird storniert\nAuf Tisch: " + GlobalVars.Setting.InvoiceCancelTableNr + " zurück gebucht!"
		                                                                     : "Rechnung: " + InvoiceId.ToString() + " wird storniert\nAuf Kunde: " + invoice.Customer + " zurück gebucht!")
		                        : "Rechnung: " + InvoiceId.ToString() + " wird storniert\nAuf Tisch: " + invoice.Table + " zurück gebucht!"), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.OK)
                    {
		                // When the invoice belongs to another user, answering No cancels it under
		                // the current database user instead.
		                if (invoice.UserName != GlobalVars.Setting.DatabaseUser && 
		                    MessageBox.Show("Soll die Rechnung mit dem Benutzer: " + invoice.UserName + "\nstorniert werden?\nWenn Sie auf Nein klicken wird der aktuelle Benutzer verwendet!", 
		                                    "",
		                                    MessageBoxButtons.YesNo, 
		                                    MessageBoxIcon.Question) == DialogResult.No)
		                {
		                	invoice.UserName = GlobalVars.Setting.DatabaseUser;
		                }
		                
		                GlobalVars.DataBase.ExecuteNonQuery(GlobalVars.SQLCommand.CancelInvoiceToTable(InvoiceId, invoice.UserName), DataBase.DatabaseType.LocaleDatabase);
                        GlobalVars.Billing.ZeroBillRequired = 0;                        
                        // After the cancellation SQL, the newest invoice is signed. The original
                        // and then the newest invoice are printed one after the other.
                        GlobalVars.Billing.SignInvoiceAfterCreation(GlobalVars.Billing.LastInvoiceNumber);

                        GlobalVars.Action();
                        GlobalVars.SetLastTableAction();
                        Printing printI = new Printing();
                        printI.PrintInvoiceAsync(InvoiceId, null)
                            .ContinueWith(async (_nextPrintTask) =>
                                await printI.PrintInvoiceAsync(GlobalVars.Billing.LastInvoiceNumber, null));
                        GlobalVars.Billing.DeleteBill(true);

                        GlobalVars.Billing.SendRefresh();
                        GetAreas(false);
						
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "WebTouchInterop.CancelInvoice", true);
            }
        }
        /// <summary>
        /// Runs only for a positive id with both cash book settings on. Each row becomes one cash
        /// book entry with id 0 and zero extra amounts. The first failing row ends the loop.
        /// </summary>
        private void SaveDayCloseToCashbookOnline(int DayCloseId)
        {
            if (DayCloseId > 0)
            {
                try
                {
                    if ((GlobalVars.Setting.CashBookOnline && GlobalVars.Setting.DayCloseToCashBook))
                    {
                        DataTable dataTable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.DayCloseToOnlineCashBook(DayCloseId), DataBase.DatabaseType.LocaleDatabase);
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            GlobalVars.WebTransfer.UpdateCashBook(0, Convert.ToDateTime(dataRow["RecordDate"]), dataRow["RecordDesc"].ToString(), Convert.ToDecimal(dataRow["Amount"]), 0M, 0M, dataRow["cUser"].ToString(), Convert.ToInt32(dataRow["ID_ContactPaymentCategory"]), false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "WebTouchInterop.SaveDayCloseToCashbookOnline", true);
                }
            }
        }
    }
}
