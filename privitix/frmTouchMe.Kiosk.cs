/*
 * Runs the kiosk self-service mode of the touch sales form, plus a few grid, keyboard and update
 * handlers. SetupKioskLayout (layout 5 only) arranges the panels and ends in StartKioskMode, which
 * shows the start screen and polls the card reader through timKioskLogin. A recognised card, the
 * start picture or the start button leads to StartKioskShopping, which stops the login timer and
 * starts timKioskBooking, whose ticks run AutoClearKiosk to drop an idle bill. Each start method
 * stops the other timer, and strIDNR keeps the last card number read so a card only triggers once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Forms;
using cardsandkeys;
using privitix.classes;
using privitix.classes.entity;
using Privitix.Languages;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Microsoft.Web.WebView2.Core;
using touchme;

namespace privitix;

public partial class frmTouchMe : Form
{
	private delegate void AfterCartChangedVoidDelegate();

	private delegate void StringArgReturningVoidDelegate(string text);

	private delegate void m_eprotokoll_DataCallback(EProtokoll eP, EProtokoll.DataRecieved e);

	private void RunUpdate()
	{
		try
		{
			// If the updater is missing nothing happens and the program keeps running.
			var exeFile = Environment.CurrentDirectory + "\\cashtouchupdater.exe";
			if (File.Exists(exeFile))
			{
				proc = new Process();
				proc.StartInfo.FileName = exeFile;
				// Dots are stripped from the ForceUpdate value, so "1.2.3" becomes the argument
				// "-r -s -v123".
				proc.StartInfo.Arguments = "-r -s -v" + GlobalVars.Setting.ForceUpdate.Replace(".", "");
				proc.Start();
				// The process exits right after launching the updater.
				Environment.Exit(0);
			}
		}
		catch (Exception e)
		{
			Log.LogError(e, Name + ".frmTochMe:Load.ForceUpdate", true);
		}
	}

	private void ucCashlessPayment2_IDNRChanged(object sender, IDNRChangedEventArgs e)
	{
	}

	private void ucCashlessPayment_IDNRChanged(object sender, IDNRChangedEventArgs e)
	{
	}

	private void uctmFilterButtons_Clicked(object sender, ClickedEventArgs e)
	{
		txtSFilter.Text = e.CurrentTag;
	}

	private void ucCashlessPayment2_TransactionStateChanged(object sender, TransactionStateChangeEventArgs e)
	{
		if (e.TransactionState == TransactionState.Pay)
		{
			ShowCancelPaymentButton(Visible: true);
		}
		else if (e.TransactionState != TransactionState.Error)
		{
			ShowCancelPaymentButton(Visible: false);
		}
	}

	private void ShowCancelPaymentButton(bool Visible)
	{
	}

	private void ugMobileLog_InitializeRow(object sender, InitializeRowEventArgs e)
	{
		try
		{
			// Every row initialisation re-sorts all groups of the first band.
			ugMobileLog.DisplayLayout.Bands[0].SortedColumns.RefreshSort(sortAllGroups: true);
			// Only the states "-1" and "-11" colour the Date cell green; any other state,
			// including an unexpected one, gives red.
			if (e.Row.Cells["State"].Value.ToString() == "-1" || e.Row.Cells["State"].Value.ToString() == "-11")
			{
				e.Row.Cells["Date"].Appearance.BackColor = Color.DarkGreen;
			}
			else
			{
				e.Row.Cells["Date"].Appearance.BackColor = Color.DarkRed;
			}
			e.Row.Cells["Date"].Appearance.ForeColor = Color.White;
		}
		catch (Exception e2)
		{
			Log.LogError(e2, Name + ".ugMobileLog_InitializeRow", true);
		}
	}

	private void ugtSell_BeforeCellUpdate(object sender, BeforeCellUpdateEventArgs e)
	{
		try
		{
			// Only edits to the Pieces column are looked at; all other cells pass through
			// untouched.
			if (!((KeyedSubObjectBase)e.Cell.Column).Key.Equals("Pieces"))
			{
				return;
			}
			// Both values are unboxed as decimal, so a non-decimal value throws and ends up in the
			// log instead of saving anything.
			var num = (decimal)e.Cell.Value;
			var newValue = (decimal)e.NewValue;
			var num2 = num - newValue;
			// Only a decrease is saved as a cancelled order. For example, going from 5 to 3 pieces
			// saves 2, while raising the count or leaving it unchanged saves nothing.
			if (num2 > 0M)
			{
				var item = (CartItem)e.Cell.Row.ListObject;
				if (GlobalVars.Customer.Exists)
				{
					// With a known customer the person ID is sent and the table is "0". Otherwise
					// no person is sent and the current table ID is used.
					GlobalVars.SQLCommand.SaveCancelledOrder(item, GlobalVars.Customer.ID_Person.ToString(), "0", GlobalVars.Billing.Loss, num2);
				}
				else
				{
					GlobalVars.SQLCommand.SaveCancelledOrder(item, null, GlobalVars.Billing.TableId.ToString(), GlobalVars.Billing.Loss, num2);
				}
			}
		}
		catch (Exception e2)
		{
			Log.LogError(e2, Name + ".ugtSell_BeforeCellUpdate", true);
		}
	}

	private void StartSelectTable()
	{
		if (GlobalVars.Setting.TableBooking)
		{
			timStartSelectTable.Enabled = true;
		}
	}

	private void timStartSelectTable_Tick(object sender, EventArgs e)
	{
		// Turning the timer off first makes it fire once per StartSelectTable call. Table
		// selection is skipped when no user is logged in.
		timStartSelectTable.Enabled = false;
		if (GlobalVars.CurrentUser != null)
		{
			SelectTable();
		}
	}

	private void CloseTableSelector()
	{
		try
		{
			// The selector is found by its form name among the open forms, and nothing happens if
			// it is not open.
			Form form = Application.OpenForms["frmTableSelect"];
			if (form != null)
			{
				form.Dispose();
			}
		}
		catch (Exception e)
		{
			Log.LogError(e, Name + ".CloseTableSelector", true);
		}
	}

	private void InitKeyboard()
	{
		ucKeyBoard.Visible = false;
		ucKeyBoard.Rows = 4;
		ucKeyBoard.Columns = 12;
		ucKeyBoard.Gap = 5;
		ucKeyBoard.Triangle = 0;
		ucKeyBoard.MouseDownColor = GlobalVars.Setting.ButtonBackColor;
		ucKeyBoard.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
		ucKeyBoard.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
		ucKeyBoard.ButtonFont = GlobalVars.Setting.ButtonFont;
		var num = 0;
		var list = new List<TouchButton>();
		// The '~' characters fill a slot without getting a button, but num still advances. That
		// leaves positions 11 and 35 empty and lets each row of 12 start on a new line. The 44
		// characters leave num at 44.
		for (var i = 0; i < "1234567890ß~QWERTZUIOPÜ+ASDFGHJKLÖÄ~YXCVBNM ".Length; i++)
		{
			var text = "1234567890ß~QWERTZUIOPÜ+ASDFGHJKLÖÄ~YXCVBNM ".Substring(i, 1);
			if (!text.Equals("~"))
			{
				var item = new TouchButton
				{
					Position = num,
					Description = text,
					Tag = text,
					ID = num,
					BackColor = GlobalVars.Setting.HTMLButtonBackColor,
					LeaveColor = GlobalVars.Setting.HTMLButtonBackColor
				};
				list.Add(item);
			}
			num++;
		}
		// The three control keys get positions 44, 45 and 46, right after the last letter and the
		// space key.
		var text2 = "#aa0000";
		list.Add(new TouchButton
		{
			Position = num,
			Description = "X",
			Tag = "close",
			ID = num,
			BackColor = text2,
			LeaveColor = text2
		});
		num++;
		list.Add(new TouchButton
		{
			Position = num,
			Description = "C",
			Tag = "clear",
			ID = num,
			BackColor = text2,
			LeaveColor = text2
		});
		num++;
		list.Add(new TouchButton
		{
			Position = num,
			Description = "<--",
			Tag = "back",
			ID = num,
			BackColor = text2,
			LeaveColor = text2
		});
		num++;
		ucKeyBoard.CreateButtons(list);
	}

	private void ucKeyBoard_Clicked(object sender, ClickedEventArgs e)
	{
		try
		{
			var currentTag = e.CurrentTag;
			// The search placeholder text is removed before any key edits the field.
			if (txtSFilter.Text.Equals(Resources.tSearchField))
			{
				txtSFilter.Text = string.Empty;
			}
			// Every one-character tag, including the space key, is appended. Longer tags are read
			// as commands.
			if (currentTag.Length == 1)
			{
				txtSFilter.Text += e.CurrentTag;
			}
			else if (currentTag.ToLower() == "close")
			{
				ucKeyBoard.Visible = false;
			}
			else if (currentTag.ToLower() == "clear")
			{
				txtSFilter.Text = "";
			}
			else if (currentTag.ToLower() == "back" && txtSFilter.Text.Length > 0)
			{
				txtSFilter.Text = txtSFilter.Text.Substring(0, txtSFilter.Text.Length - 1);
			}
		}
		catch (Exception e2)
		{
			Log.LogError(e2, Name + ".ucKeyBoard_Clicked", true);
		}
	}

	private void pbKiosk_Click(object sender, EventArgs e)
	{
		try
		{
			// When only card holders may shop, tapping the start picture does nothing. Clearing
			// the customer makes the new cart anonymous.
			if (!GlobalVars.Setting.KioskCustomerOnly)
			{
				GlobalVars.Customer.Clear();
				StartKioskShopping();
			}
		}
		catch (Exception e2)
		{
			Log.LogError(e2, Name + ".pbKiosk_Click", true);
		}
	}

	private void btnKioskStart_Click(object sender, EventArgs e)
	{
		try
		{
			// Same rule as the start picture: anonymous shopping only when it is not limited to
			// card holders.
			if (!GlobalVars.Setting.KioskCustomerOnly)
			{
				GlobalVars.Customer.Clear();
				StartKioskShopping();
			}
		}
		catch (Exception e2)
		{
			Log.LogError(e2, Name + ".btnKioskStart_Click", true);
		}
	}

	private void StartKioskMode()
	{
		try
		{
			if (GlobalVars.Setting.IsKioskLayout)
			{
				GlobalVars.Action();
				pnlKioskStart.Visible = true;
				pnlKioskStart.BringToFront();
				// The card reader is polled only while the start screen is up. The idle auto-clear
				// timer is off meanwhile.
				timKioskLogin.Start();
				timKioskBooking.Stop();
				ShowMenuControl(int.MinValue);
			}
		}
		catch (Exception e)
		{
			Log.LogError(e, Name + ".StartKioskMode", true);
		}
	}

	private void StartKioskShopping()
	{
		try
		{
			// The timers are swapped here, so card polling stops while a cart is open and
			// AutoClearKiosk starts running.
			if (!GlobalVars.IsClosing)
			{
				GlobalVars.Action();
				timKioskLogin.Stop();
				timKioskBooking.Start();
				pnlKioskStart.Visible = false;
				ShowMenuControl(DefaultMenuControl);
				setKioskBooking();
				if (GlobalVars.Customer.Exists)
				{
					// Sets the grid to its full height less the customer panel, so running it
					// twice in a row gives the same height.
					ugtSell.Height = GlobalVars.MainFormHeight * GlobalVars.Setting.LayoutWorkSpaceSale[2] / 100 - ucEGRebate.Height - pnlCustomer.Height;
					ugtSell.Top = pnlCustomer.Top + pnlCustomer.Height;
					pnlCustomer.Visible = true;
				}
				else
				{
					// The height uses integer maths, multiplying before dividing. For example,
					// 1000 × 60 / 100 gives 600, less the rebate control's height.
					ugtSell.Height = GlobalVars.MainFormHeight * GlobalVars.Setting.LayoutWorkSpaceSale[2] / 100 - ucEGRebate.Height;
					ugtSell.Top = pnlCustomer.Top;
					pnlCustomer.Visible = false;
				}
			}
		}
		catch (Exception e)
		{
			Log.LogError(e, Name + ".StartKioskShopping", true);
		}
	}

	private void timKioskLogin_Elapsed(object sender, ElapsedEventArgs e)
	{
		try
		{
			if (GlobalVars.IsClosing)
			{
				return;
			}
			// A card read counts only when it is non-empty and differs from the last one seen. A
			// card that stays on the reader therefore does not start shopping again on each tick.
			ucCardsAndKeys1.ReadCard();
			var text = ucCardsAndKeys1.IDNR.ToString();
			if (text.Length > 0 && !strIDNR.Equals(text))
			{
				strIDNR = text;
				GlobalVars.Customer.IdentityNr = strIDNR;
				if (GlobalVars.Customer.Exists)
				{
					// The login timer is stopped only for a known customer. An unknown card just
					// clears the label and polling continues.
					timKioskLogin.Enabled = false;
					lblCustomer.Text = GlobalVars.Customer.ContactCode;
					StartKioskShopping();
				}
				else
				{
					lblCustomer.Text = string.Empty;
				}
			}
		}
		catch (Exception e2)
		{
			Log.LogError(e2, Name + ".timKioskLogin_Elapsed", true);
		}
	}

	private void SetupKioskLayout()
	{
		try
		{
			if (GlobalVars.Setting.LayoutID != 5)
			{
				return;
			}
			pnlKioskStart.Width = Width;
			pnlKioskStart.Height = GlobalVars.MainFormHeight;
			pnlKioskStart.BackColor = GlobalVars.Setting.BackColor;
			pnlKioskStart.Visible = true;
			btnKioskStart.Top = pnlKioskStart.Height - btnKioskStart.Height;
			pnlCat.Top = 0;
			// The category column takes the configured share of the form width and sits at the
			// right edge; the sell grid fills the rest. For example, 1920 × 30 / 100.0 gives 576
			// for the column, leaving 1344 for the grid.
			pnlCat.Width = (int)(GlobalVars.MainFormWidth * GlobalVars.Setting.LayoutWorkSpace[1] / 100.0);
			pnlCat.Left = GlobalVars.MainFormWidth - pnlCat.Width;
			pnlCat.Height = GlobalVars.Setting.MinButtonHeight * 3;
			uctmCategories.Height = pnlCat.Height - uctmCategories.Top;
			uctmCategories.Rows = 1;
			pnlPayments.Left = 0;
			ugtSell.Left = 0;
			ugtSell.Top = 0;
			ugtSell.Width = GlobalVars.MainFormWidth - pnlCat.Width;
			pnlPayments.Width = ugtSell.Width;
			pnlKioskStart.BringToFront();
			lblSum.Font = new Font(GlobalVars.Setting.FontName, GlobalVars.Setting.FontSize + 30);
			lblToPay.Font = lblSum.Font;
			txtFinalSum.Font = lblSum.Font;
			// Custom start and booking images in the application data folder take precedence over
			// the built-in resources.
			var text = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA\\KASSA\\Kiosk\\kioskstart.png";
			var text2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\SYNOVIA\\KASSA\\Kiosk\\kioskbooking.png";
			if (File.Exists(text))
			{
				var image = Image.FromFile(text);
				pbKioskStart.Image = image;
			}
			else
			{
				pbKioskStart.Image = Resources.imgKioskStart;
			}
			if (File.Exists(text2))
			{
				var image2 = Image.FromFile(text2);
				pbKioskBooking.Image = image2;
			}
			else
			{
				pbKioskBooking.Image = Resources.imgKioskBooking;
			}
			pnlKioskBooking.Top = ugtSell.Top;
			pnlKioskBooking.Left = ugtSell.Left;
			pnlKioskBooking.Width = ugtSell.Width;
			// The booking overlay copies the grid's height as it is at this moment. Later height
			// changes in StartKioskShopping do not resize it.
			pnlKioskBooking.Height = ugtSell.Height;
			ucKeyBoard.Left = pnlCat.Left;
			ucKeyBoard.Width = pnlCat.Width;
			// The on-screen keyboard sits in the category column directly below the search field.
			ucKeyBoard.Top = pnlCat.Top + txtSFilter.Top + txtSFilter.Height;
			ucKeyBoard.Height = pnlCat.Height - ucKeyBoard.Top;
			lblPMTipCaption.Visible = false;
			lblPMTipValue.Visible = false;
			lblPMGiven.Visible = false;
			lblPMReturnCaption.Visible = false;
			lblPMReturn.Visible = false;
			txtPMTip.Visible = false;
			txtPMGiven.Visible = false;
			pnlCustomer.Top = ugtSell.Top;
			pnlCustomer.Left = ugtSell.Left;
			lblCustomer.Height = 50;
			pnlCustomer.Height = lblCustomer.Height + lblCustomer.Top;
			pnlCustomer.Visible = false;
			if (GlobalVars.Setting.KioskCustomerOnly)
			{
				btnKioskStart.Visible = false;
			}
			// Setup ends by showing the start screen, so kiosk mode always begins in the login
			// state.
			StartKioskMode();
		}
		catch (Exception e)
		{
			Log.LogError(e, Name + ".SetupKioskLayout", true);
		}
	}

	private void setKioskBooking()
	{
		if (GlobalVars.Setting.IsKioskLayout)
		{
			// The booking picture covers the grid only while the cart is empty.
			pnlKioskBooking.Visible = GlobalVars.Billing.CurrentCart.ItemCount == 0;
		}
	}

	private void AutoClearKiosk()
	{
		try
		{
			if (GlobalVars.IsClosing || !GlobalVars.Setting.IsKioskLayout)
			{
				return;
			}
			// Idle means the time since the last action is longer than KioskAutoCloseDelay
			// seconds. For example, with a delay of 60, a last action 61 seconds ago counts as
			// idle. An empty cart is dropped without asking, and an open payment is cancelled
			// first.
			if (GlobalVars.LastAction.AddSeconds(GlobalVars.Setting.KioskAutoCloseDelay) < DateTime.Now && GlobalVars.Billing.CurrentCart.ItemCount == 0)
			{
				if (pnlBilling.Visible)
				{
					CancelPayment();
				}
				DeleteBill();
			}
			else if (GlobalVars.LastAction.AddSeconds(GlobalVars.Setting.KioskAutoCloseDelay) < DateTime.Now && GlobalVars.Billing.CurrentCart.ItemCount > 0)
			{
				// The timer is stopped so no further ticks run AutoClearKiosk while the question
				// is open.
				timKioskBooking.Stop();
				// On OK the bill is deleted and the timer is not restarted here. On Cancel the
				// idle period starts again and polling resumes.
				if (Utils.ShowMessage(Resources.tKioskWarnOnClose, string.Empty, MessageBoxButtons.OKCancel, a_bForceTop: true, 0, GlobalVars.Setting.KioskAutoCloseDelayNotEmpty, DialogResult.OK) == DialogResult.OK)
				{
					if (pnlBilling.Visible)
					{
						CancelPayment();
					}
					DeleteBill();
				}
				else
				{
					GlobalVars.Action();
					timKioskBooking.Start();
				}
			}
		}
		catch (Exception e)
		{
			Log.LogError(e, Name + ".AutoClearKiosk", true);
		}
	}

	private void timKioskBooking_Elapsed(object sender, ElapsedEventArgs e)
	{
		// All idle handling lives in AutoClearKiosk. This handler only forwards the tick.
		AutoClearKiosk();
	}
}
