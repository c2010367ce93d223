/*
 * Supplies the till screen's button captions, message texts, fixed colours and logo, and sets up
 * the touch number pad. Most values are constants or are read from GlobalVars.Setting at call
 * time, so a changed setting shows on the next read. Only the logo is cached, in _logoImage, after
 * its first read. Colours are returned as hex strings for the caller to convert.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using touchme;

namespace privitix.classes
{
    public class ControlSettings
    {
        /// <summary>
        /// Filled on the first LogoImage read. Later changes to dark mode or to the partner file do
        /// not affect this instance.
        /// </summary>
        private Image _logoImage;

        public string OpenTables
        {
            get
            {
                return GlobalVars.Setting.OpenTableButtonDesc;
            }
        }

        public int TopStarting
        {
            get
            {
                return 0;
            }
        }

        public string CustomerNumberText
        {
            get
            {
                // "manual" is matched exactly and case-sensitively, while the quick check
                // lowercases first: "QuickCard" matches, but "Manual" falls through to IDCaption.
                // A null CardType passes the first test and then throws at ToLower.
                if (GlobalVars.Setting.CardType == "manual")
                {
                    return "AusweisNr eingeben";
                }
                else if (GlobalVars.Setting.CardType.ToLower().StartsWith("quick"))
                {
                    return "KST";
                }
                else
                {
                    return GlobalVars.Setting.IDCaption;
                }
            }
        }

        public string ButtonDescription(GlobalVars.ButtonActions ButtonAction)
        {
            // Actions are checked in order, the first match wins, and an action that is not listed
            // gets an empty string. Some captions follow settings or the language resources; the
            // rest are fixed German text, partly with an embedded line break.
            if (ButtonAction == GlobalVars.ButtonActions.Tisch)
            {
                return GlobalVars.Setting.TableButtonDesc;
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Nachricht)
            {
                return "Nachricht";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Tara)
            {
                return "Tara";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Kunden)
            {
                return "Kunden";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Rechnung)
            {
                return GlobalVars.Setting.ConfirmCaption;
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Intern)
            {
                return "Intern\nbuchen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Bruch)
            {
                return "Bruch\nbuchen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Mitarbeiter)
            {
                return "Mitarbeiter\nbuchen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Einladung)
            {
                return "Einladung\nbuchen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Chef)
            {
                return "Chef\nbuchen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Korrektur)
            {
                return "Korrektur\nbuchen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Storno)
            {
                return "Storno\nbuchen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.OffeneTische)
            {
                return GlobalVars.Setting.OpenTableButtonDesc;
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Weiteres)
            {
                return "weiteres";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.SammelRechnung)
            {
                return "Sammel\nrechnung";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.PaymentCategory)
            {
                return "Zahlung\nändern";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.BillRepeater)
            {
                return "Rechnung\nX fach";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Abbruch)
            {
                return "abbrechen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.GuthabenLaden)
            {
                return "Guthaben\nladen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.GuthabenLeeren)
            {
                return "Guthaben\nauszahlen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.CreateVoucher)
            {
                return "Gutschein\nerstellen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.GetVoucherInfo)
            {
                return "Gutschein\nabfragen";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.RebateByCode)
            {
                return Privitix.Languages.Resources.tRebateCode;
            }
            else if (ButtonAction == GlobalVars.ButtonActions.PrintSeparatorLine)
            {
                return "+Gang";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Request)
            {
                return "Auftrag";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.ExpressPayment)
            {
                return "Sofortzahlung";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.GetWebShopRoute)
            {
                return "Tourdaten";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.SetOffline &&
                    GlobalVars.WebTransfer.RunOffline == true)
            {
                return "Online";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.SetOffline &&
                    GlobalVars.WebTransfer.RunOffline == false)
            {
                return "Offline";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.TableCustomerHistory)
            {
                return "Buchungslog";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Abmelden)
            {
                return "abmelden";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Ende)
            {
                return "beenden";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.DeliveryNote)
            {
                return "Lieferschein";
            }
            else if (ButtonAction == GlobalVars.ButtonActions.Info)
            {
                return Privitix.Languages.Resources.tInfo;
            }
            else if (ButtonAction == GlobalVars.ButtonActions.RepeatTerminalReceipt)
            {
                return Privitix.Languages.Resources.tRepeatTerminalReceipt;
            }
            else if (ButtonAction == GlobalVars.ButtonActions.GetCloudbedTransaction)
            {
                return Privitix.Languages.Resources.tCloudbedTransaction;
            }
            else if (ButtonAction == GlobalVars.ButtonActions.AssignTableAdmin)
            {
                return Privitix.Languages.Resources.tAssignTableAdmin;
            }
            return "";
        }

        public void SetupNumberControl(uctouchme ucNumberControl, bool ShowMinus = false, bool ShowHide = true, bool JustNumber = false, bool SetControlWidth = true, bool SetControlHeight = true)
        {
            // Width and height below use these Columns and Rows values, so they must be set first.
            // With MinButtonWidth 80 and MinButtonHeight 60, the pad becomes 240 × 300. Either
            // size flag can be turned off to keep the caller's layout size.
            ucNumberControl.Columns = 3;
            ucNumberControl.Rows = 5;
            ucNumberControl.Gap = GlobalVars.Setting.ButtonGap;
            ucNumberControl.Triangle = GlobalVars.Setting.ButtonTriangle;
            ucNumberControl.ButtonFont = GlobalVars.Setting.ButtonFont;
            if (SetControlWidth)
            {
                ucNumberControl.Width = (ucNumberControl.Columns * (int)GlobalVars.MinButtonWidth);
            }
            if (SetControlHeight)
            {
                ucNumberControl.Height = (ucNumberControl.Rows * (int)GlobalVars.MinButtonHeight);
            }
            ucNumberControl.BackColor = GlobalVars.Setting.BackColor;
            ucNumberControl.MouseDownColor = GlobalVars.Setting.ButtonBackColor;
            ucNumberControl.MouseUpColor = GlobalVars.Setting.ButtonBackColor;
            ucNumberControl.MouseLeaveColor = GlobalVars.Setting.ButtonBackColor;
            ucNumberControl.Tag = 5;
            ucNumberControl.BorderStyle = BorderStyle.FixedSingle;

            // The flags go in here as JustNumber, ShowMinus, ShowHide, an order unlike this
            // method's own signature. When editing either method, match the arguments by meaning,
            // not by position.
            List<TouchButton> NumberControl = GlobalVars.DataBase.NumberControl(JustNumber, ShowMinus, ShowHide);
            ucNumberControl.CreateButtons(NumberControl);
        }

        public int PaymentControlWidth
        {
            get
            {
                return 200;
            }
        }

        /// <summary>
        /// Hex "#RRGGBB" strings, some shared: TransferColor and TableActionColor are both
        /// "#1BA1E2", and OpenTableColor and SaleColor are both "#EBB32C".
        /// </summary>
        public string ViewColor
        {
            get
            {
                return "#A4C400";
            }
        }

        public string TransferColor
        {
            get
            {
                return "#1BA1E2";
            }
        }

        public string TableActionColor
        {
            get
            {
                return "#1BA1E2";
            }
        }

        public string OpenTableColor
        {
            get
            {
                return "#EBB32C";
            }
        }

        public string SaleColor
        {
            get
            {
                return "#EBB32C";
            }
        }

        public string PrintColor
        {
            get
            {
                return "#6A00FF";
            }
        }

        public string StockColor
        {
            get
            {
                return "#6A00FF";
            }
        }

        public string SoldCategoryColor
        {
            get
            {
                return "#008A00";
            }
        }

        public string CancelColor
        {
            get
            {
                return "#A20025";
            }
        }

        public string WarningColor
        {
            get
            {
                return "#FFFF33";
            }
        }

        public string DayCloseColor
        {
            get
            {
                return "#FA6800";
            }
        }

        public Image LogoImage
        {
            get
            {
                // A partner logo in the Image folder under the startup path takes precedence.
                // Without it, the resource logo is chosen by dark mode. If that file fails to
                // load, the black logo is used even in dark mode. Image.FromFile keeps the file
                // locked for as long as the image exists.
                if (_logoImage == null)
                {
                    if (File.Exists(Application.StartupPath + "\\Image\\logo_partner.png") == false)
                    {
                        if (GlobalVars.Setting.IsDarkMode)
                        {
                            _logoImage = Privitix.Languages.Resources.imgLogoWhite;
                        }
                        else
                        {
                            _logoImage = Privitix.Languages.Resources.imgLogoBlack;
                        }
                    }
                    else
                    {
                        try
                        {
                            _logoImage = Image.FromFile(Application.StartupPath + "\\Image\\logo_partner.png");
                        }
                        catch
                        {
                            _logoImage = Privitix.Languages.Resources.imgLogoBlack;
                        }
                    }
                }
                return _logoImage;
            }
        }

        public string MessageTitle
        {
            get
            {
                return "SYNOVIA KASSA";
            }
        }

        public string MessageNoBilling
        {
            get
            {
                return "Die Rechnung kann nicht verbucht werden,\n da die Zahlung nicht mit mit dem Verkauf übereinstimmt!";
            }
        }

        public string MessageBillingError
        {
            get
            {
                return "Rechnung konnte nicht verbucht werden!";
            }
        }

        public string MessageDeliveryError
        {
            get
            {
                return "Lieferschein konnte nicht erstellt werden!";
            }
        }

        public string MessageGetTableOnLoss
        {
            get
            {
                return "Tische können nicht abgerechnet werden,\n wenn Schwund oder Storno gebucht wird";
            }
        }

        public string MessageInvoiceCollectorSucceed
        {
            get
            {
                // The text contains a literal <BookingText/> tag, which this property returns
                // unchanged.
                return "Erstellung der <BookingText/>\n war erfolgreich!";
            }
        }
        public string MessageInvoiceCollectorFailed
        {
            get
            {
                return "Erstellung der <BookingText/>\n ist fehlgeschlagen!";
            }
        }

        /// <summary>
        /// Only the two storno values get spaced German text. Every other value falls back to its
        /// enum name, so a newly added member shows as its identifier.
        /// </summary>
        public static string SoldCategoryDescription(Billing.SoldCategory soldCategory)
        {
            switch (soldCategory)
            {
                case Billing.SoldCategory.StornoVonTisch:
                    return "Storno von Tisch";
                case Billing.SoldCategory.StornoAufTisch:
                    return "Storno auf Tisch";
                default:
                    return soldCategory.ToString();
            }
        }
    }
}
