/*
 * Exposes payment, self-service and table-booking configuration as properties that fetch text
 * values by key through GetSettingFromDatabase and convert them to typed values. Each property
 * caches its result in a backing field, either a nullable value or a null-checked reference, so
 * the first read does the lookup and later reads reuse it. Blank values map to per-property
 * defaults; some properties catch conversion errors and fall back, while others convert directly
 * and let format errors escape. A few properties build on others: HasExpressPayment,
 * ExpressPaymentId and ExpressPaymentCategory share one key and reset each other's fields;
 * TableFirst and AllowTableCustomerSharing are gated by TableBooking; ValidTableList and
 * UserSettingAreas rely on UseAreas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using privitix.classes.entity;
using System.Data;

namespace privitix.classes
{
    public partial class Settings
    {
        #region Paymentsettings
        /// <summary>
        /// Cash register number for the first terminal set. The nullable backing field doubles as a
        /// "loaded" flag, so the database lookup runs only on the first read and every later read
        /// returns the cached number.
        /// </summary>
        public uint PaymentPepperCashRegisterNumber
        {
            get
            {
                if (!m_paymentPepperCashRegisterNumber.HasValue)
                {
                    string number = GetSettingFromDatabase("PaymentPepperCashRegNr");
                    // IsNullOrEmpty covers both a missing and a blank setting, so either one
                    // yields the default of 1.
                    if (string.IsNullOrEmpty(number))
                    {
                        m_paymentPepperCashRegisterNumber = 1;
                    }
                    else
                    {
                        // Convert.ToUInt32 rejects negative or oversized text with
                        // OverflowException and non-numeric text with FormatException. The field
                        // then stays unset, so the next read queries again. Example: "3" gives 3,
                        // while "-1" throws.
                        m_paymentPepperCashRegisterNumber = Convert.ToUInt32(number);
                    }
                }
                return m_paymentPepperCashRegisterNumber.Value;

            }
        }

        /// <summary>
        /// Uses the same lazy pattern as the cash register number, but parses into ushort, so only
        /// 0 to 65535 fit; "70000" throws OverflowException.
        /// </summary>
        public ushort PaymentPepperTerminalType
        {
            get
            {
                if (!m_paymentPepperTerminalType.HasValue)
                {
                    string number = GetSettingFromDatabase("PaymentPepperTerminalType");
                    if (string.IsNullOrEmpty(number))
                    {
                        // Default used when the key is blank or missing.
                        m_paymentPepperTerminalType = 999;
                    }
                    else
                    {
                        m_paymentPepperTerminalType = Convert.ToUInt16(number);
                    }
                }
                return m_paymentPepperTerminalType.Value;
            }
        }

        /// <summary>
        /// Header text is cached on the first read. Because the cache test is a null check, a
        /// lookup that returns null leaves the field null, and the database is asked again on every
        /// read.
        /// </summary>
        public string PaymentHeader
        {
            get
            {
                if (m_paymentHeader == null)
                {
                    m_paymentHeader = GetSettingFromDatabase("PaymentHeader");
                }
                return m_paymentHeader;
            }
        }

        /// <summary>
        /// Uses the same null-checked caching as PaymentHeader; the stored text is returned as is,
        /// with no default.
        /// </summary>
        public string PaymentPassword
        {
            get
            {
                if (m_paymentPassword == null)
                {
                    m_paymentPassword = GetSettingFromDatabase("PaymentPassword");
                }
                return m_paymentPassword;
            }
        }

        public bool PaymentQuickMode
        {
            get
            {
                if (!m_paymentQuickMode.HasValue)
                {
                    string quickMode = GetSettingFromDatabase("PaymentQuickMode");
                    if (string.IsNullOrEmpty(quickMode))
                    {
                        // Empty or missing means quick mode is on.
                        m_paymentQuickMode = true;
                    }
                    else
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any letter case, ignoring
                        // surrounding whitespace. Other text such as "1" or "yes" throws
                        // FormatException and leaves the field unset.
                        m_paymentQuickMode = Convert.ToBoolean(quickMode);
                    }
                }
                return m_paymentQuickMode.Value;
            }
        }

        /// <summary>
        /// Follows the same rules as PaymentQuickMode: a blank value defaults to true, otherwise
        /// Convert.ToBoolean parses the text.
        /// </summary>
        public bool PaymentAutoClose
        {
            get
            {
                if (!m_paymentAutoClose.HasValue)
                {
                    string autoClose = GetSettingFromDatabase("PaymentAutoClose");
                    if (string.IsNullOrEmpty(autoClose))
                    {
                        m_paymentAutoClose = true;
                    }
                    else
                    {
                        m_paymentAutoClose = Convert.ToBoolean(autoClose);
                    }
                }
                return m_paymentAutoClose.Value;
            }
        }



        /// <summary>
        /// Day-close list text, returned as stored without splitting or separator conversion.
        /// </summary>
        public string PaymentTerminalDayCloseList
        {
            get
            {
                if (m_paymentTerminalDayCloseList == null)
                {
                    m_paymentTerminalDayCloseList = GetSettingFromDatabase("PaymentTerminalDayCloseList");
                }
                return m_paymentTerminalDayCloseList;
            }
        }

        /// <summary>
        /// The value is lowercased once at load, so the cached text can be compared with lowercase
        /// literals without further case folding. ToLower is called directly on the lookup result,
        /// so that result must be a non-null string.
        /// </summary>
        public string PaymentCardType2
        {
            get
            {
                if (m_paymentCardtype2 == null)
                {
                    m_paymentCardtype2 = GetSettingFromDatabase("Paymentcardtype2").ToLower();
                }
                return m_paymentCardtype2;
            }
        }

        public short PaymentCardPort2
        {
            get
            {
                if (!m_paymentCardport2.HasValue)
                {
                    // There is no default here: the stored text goes straight to Convert.ToInt16.
                    // Values outside -32768 to 32767 throw OverflowException and the field stays
                    // unset.
                    m_paymentCardport2 = Convert.ToInt16(GetSettingFromDatabase("PaymentcardPort2"));
                }
                return m_paymentCardport2.Value;
            }
        }

        public string PaymentCardSetting2
        {
            get
            {
                if (m_paymentCardsetting2 == null)
                {
                    m_paymentCardsetting2 = GetSettingFromDatabase("PaymentcardSetting2");
                }
                return m_paymentCardsetting2;
            }
        }

        /// <summary>
        /// Converted directly with Convert.ToInt32 and no blank-value default, unlike
        /// PaymentCardTimeOut2 below.
        /// </summary>
        public int PaymentCardWait2
        {
            get
            {
                if (!m_paymentCardwait2.HasValue)
                {
                    m_paymentCardwait2 = Convert.ToInt32(GetSettingFromDatabase("PaymentcardWait2"));
                }
                return m_paymentCardwait2.Value;
            }
        }

        public int PaymentCardTimeOut2
        {
            get
            {
                if (!m_paymentCardtimeout2.HasValue)
                {
                    string value = GetSettingFromDatabase("PaymentCardTimeOut2");

                    // The test is against string.Empty only. A null lookup result takes the else
                    // branch, where Convert.ToInt32(null) returns 0 rather than the default of 20.
                    if (value != string.Empty)
                    {
                        m_paymentCardtimeout2 = Convert.ToInt32(value);
                    }
                    else
                    {
                        m_paymentCardtimeout2 = 20;
                    }
                }
                return m_paymentCardtimeout2.Value;
            }
        }

        /// <summary>
        /// Same pattern as PaymentCardTimeOut2, with a default of 10 for an empty value.
        /// </summary>
        public int PaymentMaxErrors2
        {
            get
            {
                if (!m_paymentMaxerrors2.HasValue)
                {
                    string value = GetSettingFromDatabase("PaymentmaxErrors2");

                    if (value != string.Empty)
                    {
                        m_paymentMaxerrors2 = Convert.ToInt32(value);
                    }
                    else
                    {
                        m_paymentMaxerrors2 = 10;
                    }
                }
                return m_paymentMaxerrors2.Value;
            }
        }

        /// <summary>
        /// Same pattern, with a default of 20 when the stored value is empty.
        /// </summary>
        public int PaymentMaxCardAmount2
        {
            get
            {
                if (!m_paymentMaxcardamount2.HasValue)
                {
                    string value = GetSettingFromDatabase("PaymentMaxCardAmount2");

                    if (value != string.Empty)
                    {
                        m_paymentMaxcardamount2 = Convert.ToInt32(value);
                    }
                    else
                    {
                        m_paymentMaxcardamount2 = 20;
                    }
                }
                return m_paymentMaxcardamount2.Value;
            }
        }

        public int PaymentErrorTimeout2
        {
            get
            {
                if (!m_paymentErrorTimeout2.HasValue)
                {
                    string value = GetSettingFromDatabase("PaymentErrorTimeout2");
                    // IsNullOrEmpty here makes both missing and blank values fall back to 5000.
                    if (string.IsNullOrEmpty(value))
                    {
                        m_paymentErrorTimeout2 = 5000;
                    }
                    else
                    {
                        m_paymentErrorTimeout2 = Convert.ToInt32(value);
                    }
                }
                return m_paymentErrorTimeout2.Value;
            }
        }

        /// <summary>
        /// Same as PaymentErrorTimeout2, falling back to 2000.
        /// </summary>
        public int PaymentSuccessTimeout2
        {
            get
            {
                if (!m_paymentSuccessTimeout2.HasValue)
                {
                    string value = GetSettingFromDatabase("PaymentSuccessTimeout2");
                    if (string.IsNullOrEmpty(value))
                    {
                        m_paymentSuccessTimeout2 = 2000;
                    }
                    else
                    {
                        m_paymentSuccessTimeout2 = Convert.ToInt32(value);
                    }
                }
                return m_paymentSuccessTimeout2.Value;
            }
        }

        public string PaymentTerminalIP2
        {
            get
            {
                if (m_paymentTerminalIP2 == null)
                {
                    string ip = GetSettingFromDatabase("PaymentTerminalIP2");
                    // A blank or missing value falls back to the loopback address, so the cached
                    // value is never null or empty after loading.
                    if (string.IsNullOrEmpty(ip))
                    {
                        m_paymentTerminalIP2 = "127.0.0.1";
                    }
                    else
                    {
                        m_paymentTerminalIP2 = ip;
                    }
                }
                return m_paymentTerminalIP2;
            }
        }

        public int PaymentTerminalPort2
        {
            get
            {
                if (!m_paymentTerminalPort2.HasValue)
                {
                    string port = GetSettingFromDatabase("PaymentTerminalPort2");
                    // A blank or missing value gives port 0; otherwise Convert.ToInt32 parses the
                    // text.
                    if (string.IsNullOrEmpty(port))
                    {
                        m_paymentTerminalPort2 = 0;
                    }
                    else
                    {
                        m_paymentTerminalPort2 = Convert.ToInt32(port);
                    }
                }
                return m_paymentTerminalPort2.Value;
            }
        }

        public string PaymentPepperCompany2
        {
            get
            {
                if (m_paymentPepperCompany2 == null)
                {
                    string value = GetSettingFromDatabase("PaymentPepperCompany2");
                    // A blank or missing value gives the literal placeholder "company", so callers
                    // always receive a non-empty string.
                    if (string.IsNullOrEmpty(value))
                    {
                        m_paymentPepperCompany2 = "company";
                    }
                    else
                    {
                        m_paymentPepperCompany2 = value;
                    }
                }
                return m_paymentPepperCompany2;
            }
        }

        public string PaymentPepperShop2
        {
            get
            {
                if (m_paymentPepperShop2 == null)
                {
                    string value = GetSettingFromDatabase("PaymentPepperShop2");
                    // Same fallback pattern, with the placeholder "shop".
                    if (string.IsNullOrEmpty(value))
                    {
                        m_paymentPepperShop2 = "shop";
                    }
                    else
                    {
                        m_paymentPepperShop2 = value;
                    }
                }
                return m_paymentPepperShop2;
            }
        }

        /// <summary>
        /// Parsed as ushort, with 0 as the blank default; out-of-range text throws
        /// OverflowException.
        /// </summary>
        public ushort PaymentPepperLanguage2
        {
            get
            {
                if (!m_paymentPepperLanguage2.HasValue)
                {
                    string number = GetSettingFromDatabase("PaymentPepperLanguage2");
                    if (string.IsNullOrEmpty(number))
                    {
                        m_paymentPepperLanguage2 = 0;
                    }
                    else
                    {
                        m_paymentPepperLanguage2 = Convert.ToUInt16(number);
                    }
                }
                return m_paymentPepperLanguage2.Value;
            }
        }

        /// <summary>
        /// Kept as text rather than a number; the default is the string "25", not an integer.
        /// </summary>
        public string PaymentPepperRecieptFormat2
        {
            get
            {
                if (m_paymentPepperRecieptFormat2 == null)
                {
                    string value = GetSettingFromDatabase("PaymentPepperRecieptFormat2");
                    if (string.IsNullOrEmpty(value))
                    {
                        m_paymentPepperRecieptFormat2 = "25";
                    }
                    else
                    {
                        m_paymentPepperRecieptFormat2 = value;
                    }
                }
                return m_paymentPepperRecieptFormat2;
            }
        }

        /// <summary>
        /// Second-set twin of PaymentPepperCashRegisterNumber. It reads the key with the "2" suffix
        /// and caches in its own field, so the two sets never share a value.
        /// </summary>
        public uint PaymentPepperCashRegisterNumber2
        {
            get
            {
                if (!m_paymentPepperCashRegisterNumber2.HasValue)
                {
                    string number = GetSettingFromDatabase("PaymentPepperCashRegNr2");
                    if (string.IsNullOrEmpty(number))
                    {
                        m_paymentPepperCashRegisterNumber2 = 1;
                    }
                    else
                    {
                        m_paymentPepperCashRegisterNumber2 = Convert.ToUInt32(number);
                    }
                }
                return m_paymentPepperCashRegisterNumber2.Value;

            }
        }

        /// <summary>
        /// Second-set twin of PaymentPepperTerminalType, with the same 999 default and ushort
        /// range.
        /// </summary>
        public ushort PaymentPepperTerminalType2
        {
            get
            {
                if (!m_paymentPepperTerminalType2.HasValue)
                {
                    string number = GetSettingFromDatabase("PaymentPepperTerminalType2");
                    if (string.IsNullOrEmpty(number))
                    {
                        m_paymentPepperTerminalType2 = 999;
                    }
                    else
                    {
                        m_paymentPepperTerminalType2 = Convert.ToUInt16(number);
                    }
                }
                return m_paymentPepperTerminalType2.Value;
            }
        }

        /// <summary>
        /// Header text for the second set, using a null-checked cache and no default.
        /// </summary>
        public string PaymentHeader2
        {
            get
            {
                if (m_paymentHeader2 == null)
                {
                    m_paymentHeader2 = GetSettingFromDatabase("PaymentHeader2");
                }
                return m_paymentHeader2;
            }
        }

        public string PaymentPassword2
        {
            get
            {
                if (m_paymentPassword2 == null)
                {
                    m_paymentPassword2 = GetSettingFromDatabase("PaymentPassword2");
                }
                return m_paymentPassword2;
            }
        }

        /// <summary>
        /// Quick mode for the second set: a blank value defaults to true, and other text goes
        /// through Convert.ToBoolean.
        /// </summary>
        public bool PaymentQuickMode2
        {
            get
            {
                if (!m_paymentQuickMode2.HasValue)
                {
                    string quickMode = GetSettingFromDatabase("PaymentQuickMode2");
                    if (string.IsNullOrEmpty(quickMode))
                    {
                        m_paymentQuickMode2 = true;
                    }
                    else
                    {
                        m_paymentQuickMode2 = Convert.ToBoolean(quickMode);
                    }
                }
                return m_paymentQuickMode2.Value;
            }
        }

        #endregion

        #region Selfservice-Settings

        /// <summary>
        /// Converted directly. Non-numeric text throws FormatException and the field stays unset,
        /// so every read retries the lookup until it succeeds.
        /// </summary>
        public int SelfServicePaymentCategory
        {
            get
            {
                if (!m_selfservicepaymentcategory.HasValue)
                {
                    m_selfservicepaymentcategory = Convert.ToInt32(GetSettingFromDatabase("SelfServicePaymentCategory"));
                }
                return m_selfservicepaymentcategory.Value;
            }
        }

        /// <summary>
        /// Locations text as stored, with no separator conversion, unlike UseAreas.
        /// </summary>
        public string SelfServiceLocations
        {
            get
            {
                if (m_selfservicelocations == null)
                {
                    m_selfservicelocations = GetSettingFromDatabase("SelfServiceLocations");
                }
                return m_selfservicelocations;
            }
        }

        #endregion


        #region Payment-Settings

        /// <summary>
        /// Direct Convert.ToInt32 with no fallback, like SelfServicePaymentCategory.
        /// </summary>
        public int MenueImageHeight
        {
            get
            {
                if (!m_menueimageheight.HasValue)
                {
                    m_menueimageheight = Convert.ToInt32(GetSettingFromDatabase("MenueImageHeight"));
                }
                return m_menueimageheight.Value;
            }
        }

        public string IDCaption
        {
            get
            {
                if (m_idcaption == null)
                {
                    m_idcaption = GetSettingFromDatabase("IDCaption");
                }
                return m_idcaption;
            }
        }

        public string TextBox
        {
            get
            {
                if (m_textbox == null)
                {
                    // Semicolons in the stored value become commas at load time, so "a;b" is
                    // cached and returned as "a,b".
                    m_textbox = GetSettingFromDatabase("TextBox").Replace(";", ",");
                }
                return m_textbox;
            }
        }

        public string ConfirmCaption
        {
            get
            {
                if (m_confirmcaption == null)
                {
                    m_confirmcaption = GetSettingFromDatabase("ConfirmCaption");
                }
                return m_confirmcaption;
            }
        }

        public string DenyPaymentCategory
        {
            get
            {
                if (m_denypaymentcategory == null)
                {
                    m_denypaymentcategory = GetSettingFromDatabase("DenyPaymentCategory");
                }
                return m_denypaymentcategory;
            }
        }

        /// <summary>
        /// The nullable int backing field is cast to the PaymentModes enum, and an empty value
        /// gives 0. The cast does not check for a defined member, so "7" yields (PaymentModes)7
        /// even if no member has that value.
        /// </summary>
        public PaymentModes PaymentMode
        {
            get
            {
                if (!m_paymentmode.HasValue)
                {
                    string value = GetSettingFromDatabase("PaymentMode");
                    // Compared with string.Empty only. A null result reaches Convert.ToInt32,
                    // which returns 0 for null, so it lands on the same mode as the empty case.
                    if (value == string.Empty)
                    {
                        m_paymentmode = 0;
                    }
                    else
                    {
                        m_paymentmode = Convert.ToInt32(value);
                    }
                }
                return (PaymentModes)m_paymentmode;
            }
        }

        /// <summary>
        /// Shares the "ExpressPaymentID" key with ExpressPaymentId and fills both backing fields at
        /// once. Whichever of the two is read first does the only lookup, and the other then
        /// returns from its cached field.
        /// </summary>
        public bool HasExpressPayment
        {
            get
            {
                if (!m_hasexpresspayment.HasValue)
                {
                    string value = GetSettingFromDatabase("ExpressPaymentID");
                    if (value == string.Empty)
                    {
                        m_hasexpresspayment = false;
                        m_expressPaymentid = 0;
                    }
                    else
                    {
                        // Any non-empty value counts as having express payment, even one that
                        // converts to 0. For example, "0" gives true here, while
                        // ExpressPaymentCategory returns null for id 0.
                        m_hasexpresspayment = true;
                        m_expressPaymentid = Convert.ToInt32(value);
                    }
                }
                return (bool)m_hasexpresspayment;
            }
        }

        /// <summary>
        /// Combines the first and second card types: the result is true if either one equals the
        /// literal, ignoring case. It is computed on the first read and cached.
        /// </summary>
        public bool HasBlueCodePayment
        {
            get
            {
                if (!m_hasbluecodepayment.HasValue)
                {
                    m_hasbluecodepayment = PaymentCardType.Equals("bluecode", StringComparison.OrdinalIgnoreCase) ||
                                           PaymentCardType2.Equals("bluecode", StringComparison.OrdinalIgnoreCase);
                }

                return m_hasbluecodepayment.Value;
            }
        }

        /// <summary>
        /// Resolves the configured express payment id to a PaymentCategory from the in-memory list
        /// on GlobalVars.DataBase. Id 0 means none and returns null before any search.
        /// </summary>
        public PaymentCategory ExpressPaymentCategory
        {
            get
            {
                if (ExpressPaymentId == 0)
                {
                    return null;
                }
                else
                {
                    if(m_expressPaymentCategory == null)
                    {
                        // List.Find returns null when no category has that id.
                        m_expressPaymentCategory = GlobalVars.DataBase.PaymentCategoryList.Find(p => p.Id == ExpressPaymentId);
                        if(m_expressPaymentCategory == null)
                        {
                            // A dangling id is cleared in both shared fields. Later reads of
                            // ExpressPaymentId then give 0, HasExpressPayment gives false, and
                            // this property returns null without searching. Example: a setting of
                            // "12" with no category 12 becomes id 0 on the first access here.
                            m_expressPaymentid = 0;
                            m_hasexpresspayment = false;
                            return null;
                        }
                    }
                    return m_expressPaymentCategory;
                }
            }
        }

        /// <summary>
        /// Mirrors the loading in HasExpressPayment: an empty value gives id 0 and marks express
        /// payment absent. Both branches set the nullable before the return, so the int cast always
        /// has a value to unwrap.
        /// </summary>
        public int ExpressPaymentId
        {
            get
            {
                if (!m_expressPaymentid.HasValue)
                {
                    string value = GetSettingFromDatabase("ExpressPaymentID");
                    if (value == string.Empty)
                    {
                        m_hasexpresspayment = false;
                        m_expressPaymentid = 0;
                    }
                    else
                    {
                        m_hasexpresspayment = true;
                        m_expressPaymentid = Convert.ToInt32(value);
                    }
                }
                return (int)m_expressPaymentid;
            }
        }

        public int PrepaidPaymentId
        {
            get
            {
                if (!m_prepaidPaymentid.HasValue)
                {
                    // An empty value gives 0; any other text is parsed with Convert.ToInt32.
                    string value = GetSettingFromDatabase("PrepaidPaymentId");
                    if (value == string.Empty)
                    {
                        m_prepaidPaymentid = 0;
                    }
                    else
                    {
                        m_prepaidPaymentid = Convert.ToInt32(value);
                    }
                }
                return (int)m_prepaidPaymentid;
            }
        }

        public bool InvoiceByTour
        {
            get
            {
                if (!m_invoiceByTour.HasValue)
                {
                    string value = GetSettingFromDatabase("InvoiceByTour");
                    if (value == string.Empty)
                    {
                        m_invoiceByTour = false;
                    }
                    else
                    {
                        // Unlike the Convert.ToBoolean properties, only the exact lowercase "true"
                        // enables this. "True" or "TRUE" give false rather than throwing.
                        m_invoiceByTour = value.Equals("true");
                    }
                }
                return (bool)m_invoiceByTour;
            }
        }

        public string EmployeeRebates
        {
            get
            {
                if (m_employeerebates == null)
                {
                    m_employeerebates = GetSettingFromDatabase("EmployeeRebates");
                }
                return m_employeerebates;
            }
        }

        /// <summary>
        /// On a mobile host the value is forced to false without consulting the database. Because
        /// the result is cached, the host check only matters on the first read.
        /// </summary>
        public bool RebateAfterwards
        {
            get
            {
                if (!m_rebateAfterwards.HasValue)
                {
                    if (IsMobileHost)
                    {
                        m_rebateAfterwards = false;
                    }
                    else
                    {
                        string value = GetSettingFromDatabase("RebateAfterwards");
                        // Exact, case-sensitive comparison: only "true" gives true, while null,
                        // empty or any other text gives false.
                        m_rebateAfterwards = value == "true";
                    }
                }
                return m_rebateAfterwards.Value;
            }
        }

        public bool ResetRebateOnItemBook
        {
            get
            {
                if (!m_resetRebateOnItemBook.HasValue)
                {
                    string value = GetSettingFromDatabase("ResetRebateOnItemBook");
                    // Same exact "true" comparison as RebateAfterwards, but with no host check.
                    m_resetRebateOnItemBook = value == "true";
                }
                return (bool)m_resetRebateOnItemBook;
            }
        }

        public bool MaxAmountToCardAmount
        {
            get
            {
                if (!m_maxamounttocardamount.HasValue)
                {
                    // Direct Convert.ToBoolean: text other than true or false, in any case, throws
                    // FormatException and leaves the field unset.
                    m_maxamounttocardamount = Convert.ToBoolean(GetSettingFromDatabase("MaxAmountToCardAmount"));
                }
                return m_maxamounttocardamount.Value;
            }
        }

        public string AmountFilePath
        {
            get
            {
                if (m_amountfilepath == null)
                {
                    m_amountfilepath = GetSettingFromDatabase("AmountFilePath");
                }
                return m_amountfilepath;
            }
        }

        public int PersonalNrLength
        {
            get
            {
                if (!m_personalnrlength.HasValue)
                {
                    // Direct Convert.ToInt32 with no fallback; a failed conversion is retried on
                    // the next read.
                    m_personalnrlength = Convert.ToInt32(GetSettingFromDatabase("PersonalNrLength"));
                }
                return m_personalnrlength.Value;
            }
        }

        public string BookingMessage
        {
            get
            {
                if (m_bookingmessage == null)
                {
                    m_bookingmessage = GetSettingFromDatabase("BookingMessage");
                }
                return m_bookingmessage;
            }
        }

        public bool DBAmount
        {
            get
            {
                if (!m_dbamount.HasValue)
                {
                    string value = GetSettingFromDatabase("DBAmount");
                    // An empty value means false; any other text must be a valid Convert.ToBoolean
                    // input.
                    if (value != string.Empty)
                    {
                        m_dbamount = Convert.ToBoolean(value);
                    }
                    else
                    {
                        m_dbamount = false;
                    }
                }
                return m_dbamount.Value;
            }
        }

        public bool DBAmountOnline
        {
            get
            {
                if (!m_dbamountonline.HasValue)
                {
                    string value = GetSettingFromDatabase("DBAmountOnline");
                    if (value != string.Empty)
                    {
                        m_dbamountonline = Convert.ToBoolean(value);
                    }
                    else
                    {
                        m_dbamountonline = false;
                    }
                }
                return m_dbamountonline.Value;
            }
        }

        public string DBPayment_AmountDecrease
        {
            get
            {
                if (m_dbpayment_amountdecrease == null)
                {
                    // Raw decrease list with semicolons turned into commas, then cached.
                    // DBPaymentAmountDecrease reads the first entry of this string.
                    m_dbpayment_amountdecrease = GetSettingFromDatabase("DBPayment_AmountDecrease").Replace(";", ",");
                }
                return m_dbpayment_amountdecrease;
            }
        }

        /// <summary>
        /// Not cached: each read splits the cached list on commas and converts the first entry.
        /// Example: a stored "5;10" becomes "5,10", splits into "5" and "10", and returns 5.
        /// </summary>
        public Int32 DBPaymentAmountDecrease
        {
            get
            {
                try
                {
                    string[] s = DBPayment_AmountDecrease.Split(new char[] { ',' });
                    return Convert.ToInt32(s[0]);
                }
                catch
                {
                    // Any failure in the chain, such as a non-numeric first entry like "x,10",
                    // ends here and yields -1.
                    return -1;
                }
            }
        }

        public bool checkOnIncrease
        {
            get
            {
                if (!m_checkonincrease.HasValue)
                {
                    // Direct boolean conversion; format errors propagate, and the next read tries
                    // again.
                    m_checkonincrease = Convert.ToBoolean(GetSettingFromDatabase("checkOnIncrease"));
                }
                return (bool)m_checkonincrease;
            }
        }

        public bool anonymous_payment
        {
            get
            {
                if (!m_anonymous_payment.HasValue)
                {
                    m_anonymous_payment = Convert.ToBoolean(GetSettingFromDatabase("anonymous_payment"));
                }
                return (bool)m_anonymous_payment;
            }
        }

        public string QuickIDNR
        {
            get
            {
                if (m_quickidnr == null)
                {
                    // Returned as stored.
                    m_quickidnr = GetSettingFromDatabase("QuickIDNR");
                }
                return m_quickidnr;
            }
        }

        public int beepdurationoncard
        {
            get
            {
                if (!m_beepdurationoncard.HasValue)
                {
                    // Direct Convert.ToInt32 with no fallback; the same holds for
                    // beepdurationafterbook below.
                    m_beepdurationoncard = Convert.ToInt32(GetSettingFromDatabase("beepdurationoncard"));
                }
                return (int)m_beepdurationoncard;
            }
        }

        public int beepdurationafterbook
        {
            get
            {
                if (!m_beepdurationafterbook.HasValue)
                {
                    m_beepdurationafterbook = Convert.ToInt32(GetSettingFromDatabase("beepdurationafterbook"));
                }
                return (int)m_beepdurationafterbook;
            }
        }

        public bool PrintSeparatorLine
        {
            get
            {
                if (!m_printsepararatorline.HasValue)
                {
                    try
                    {
                        m_printsepararatorline = Convert.ToBoolean(GetSettingFromDatabase("PrintSeparatorLine"));

                    }
                    catch
                    {
                        // The catch turns a conversion error into true, so a blank value, which
                        // Convert.ToBoolean rejects with FormatException, enables the separator
                        // line. A null lookup result instead converts to false without throwing.
                        m_printsepararatorline = true;
                    }
                }
                return (bool)m_printsepararatorline;
            }
        }

        public int PrintSeparatorLineHeight
        {
            get
            {
                if (!m_printsepararatorlineheight.HasValue)
                {
                    try
                    {
                        m_printsepararatorlineheight = Convert.ToInt32(GetSettingFromDatabase("PrintSeparatorLineHeight"));
                    }
                    catch
                    {
                        // Errors fall back to a height of 0. Convert.ToInt32 of null also returns
                        // 0, so both paths agree.
                        m_printsepararatorlineheight = 0;
                    }
                }
                return (int)m_printsepararatorlineheight;
            }
        }

        public bool TableBooking
        {
            get
            {
                if (!m_tablebooking.HasValue)
                {
                    // Acts as a gate for TableFirst and AllowTableCustomerSharing; it is converted
                    // directly, with no fallback.
                    m_tablebooking = Convert.ToBoolean(GetSettingFromDatabase("tablebooking"));
                }
                return (bool)m_tablebooking;
            }
        }


        public bool TableOrder
        {
            get
            {
                if (!m_tableorder.HasValue)
                {
                    string value = GetSettingFromDatabase("TableOrder");
                    // The empty check is already covered by the second test, so the net rule is
                    // that only the exact lowercase "true" enables table ordering.
                    if (value == string.Empty || value != "true")
                    {
                        m_tableorder = false;
                    }
                    else
                        m_tableorder = true;

                }
                return (bool)m_tableorder;
            }
        }

        public bool TableAssign
        {
            get
            {
                // lock_cashier is checked on every read, before the cache. While it is false, the
                // property returns false without loading or caching; once it is true, the setting
                // is loaded once and kept.
                if (!lock_cashier)
                {
                    return false;
                }

                if (!m_TableAssign.HasValue)
                {
                    string value = GetSettingFromDatabase("TableAssign");

                    // Exact "true" comparison, as in TableOrder.
                    if (value == string.Empty || !value.Equals("true"))
                    {
                        m_TableAssign = false;
                    }
                    else
                        m_TableAssign = true;

                }

                return (bool)m_TableAssign;
            }
        }

        public string TableOrderUrl
        {
            get
            {
                if (m_tableOrderUrl == null)
                {
                    // URL text returned as stored.
                    m_tableOrderUrl = GetSettingFromDatabase("TableOrderUrl");
                }
                return m_tableOrderUrl;
            }
        }

        public bool LoadWebTableBooking
        {
            get
            {
                if (!m_loadWebTableBooking.HasValue)
                {
                    string value = GetSettingFromDatabase("LoadWebTableBooking");
                    // A missing or blank value means false; anything else goes through
                    // Convert.ToBoolean.
                    if (!string.IsNullOrEmpty(value))
                    {
                        m_loadWebTableBooking = Convert.ToBoolean(value);
                    }
                    else
                    {
                        m_loadWebTableBooking = false;
                    }
                }
                return m_loadWebTableBooking.Value;
            }
        }

        public int RefreshTableInterval
        {
            get
            {
                if (!m_refreshTableInterval.HasValue)
                {
                    try
                    {
                        m_refreshTableInterval = Convert.ToInt32(GetSettingFromDatabase("RefreshTableInterval"));
                    }
                    catch
                    {
                        // Any conversion error falls back to 5, while a null lookup result
                        // converts to 0 without an error.
                        m_refreshTableInterval = 5;
                    }
                }
                return (int)m_refreshTableInterval;
            }
        }

        public int RefreshTableBookingInterval
        {
            get
            {
                if (!m_refreshTableBookingInterval.HasValue)
                {
                    try
                    {
                        m_refreshTableBookingInterval = Convert.ToInt32(GetSettingFromDatabase("RefreshTableBookingInterval"));
                    }
                    catch
                    {
                        // Same pattern, with a fallback of 15.
                        m_refreshTableBookingInterval = 15;
                    }
                }
                return (int)m_refreshTableBookingInterval;
            }
        }


        public bool ShowChairs
        {
            get
            {
                if (!m_showchairs.HasValue)
                {
                    string value = GetSettingFromDatabase("ShowChairs");
                    // An empty value gives false; otherwise Convert.ToBoolean, which throws on
                    // anything other than true or false.
                    if (value == string.Empty)
                    {
                        m_showchairs = false;
                    }
                    else
                    {
                        m_showchairs = Convert.ToBoolean(value);
                    }
                }
                return (bool)m_showchairs;
            }
        }

        public int ChairSize
        {
            get
            {
                if (!m_chairsize.HasValue)
                {
                    string value = GetSettingFromDatabase("ChairSize");
                    if (value == string.Empty)
                    {
                        // An empty value gives 500.
                        m_chairsize = 500;
                    }
                    else
                    {
                        m_chairsize = Convert.ToInt32(value);
                    }
                }
                return (int)m_chairsize;
            }
        }

        public int ChairDistance
        {
            get
            {
                if (!m_chairdistance.HasValue)
                {
                    string value = GetSettingFromDatabase("ChairDistance");
                    if (value == string.Empty)
                    {
                        // An empty value gives 100.
                        m_chairdistance = 100;
                    }
                    else
                    {
                        m_chairdistance = Convert.ToInt32(value);
                    }
                }
                return (int)m_chairdistance;
            }
        }

        /// <summary>
        /// The only property in this part with a setter. Assigning overrides the cached value
        /// without touching the database, and the getter then returns the assigned value. An empty
        /// setting gives 31.
        /// </summary>
        public int KeepOpenTableHistoryDays
        {
            get
            {
                if (!m_keepOpenTableHistoryDays.HasValue)
                {
                    string value = GetSettingFromDatabase("KeepOpenTableHistoryDays");
                    if (value == string.Empty)
                    {
                        m_keepOpenTableHistoryDays = 31;
                    }
                    else
                    {
                        m_keepOpenTableHistoryDays = Convert.ToInt32(value);
                    }
                }
                return (int)m_keepOpenTableHistoryDays;
            }
            set
            {
                m_keepOpenTableHistoryDays = value;
            }
        }

        public bool BackupOpenTableHistory
        {
            get
            {
                // Derived on each read: any positive day count enables the backup, so setting
                // KeepOpenTableHistoryDays to 0 or a negative number turns it off.
                return KeepOpenTableHistoryDays > 0;
            }
        }

        public int BackupOpenTableHistoryFoundErrorsCount
        {
            get
            {
                if (!m_backupOpenTableHistoryFoundErrorsCount.HasValue)
                {
                    // Runs the history-with-errors query against the local database once and
                    // caches the row count. Later reads return the same count, so rows added
                    // afterwards are not counted.
                    DataTable errorsTable = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.TableBookingHistoryWithErrors(), DataBase.DatabaseType.LocaleDatabase);
                    m_backupOpenTableHistoryFoundErrorsCount = errorsTable.Rows.Count;
                }
                return (int)m_backupOpenTableHistoryFoundErrorsCount;
            }
        }

        public bool AllowClosingOnOpenTables
        {
            get
            {
                if (!m_allowclosingonopentables.HasValue)
                {
                    string value = GetSettingFromDatabase("AllowClosingOnOpenTables");
                    // An empty value gives false; otherwise Convert.ToBoolean parses the text.
                    if (value == string.Empty)
                    {
                        m_allowclosingonopentables = false;
                    }
                    else
                    {
                        m_allowclosingonopentables = Convert.ToBoolean(value);
                    }
                }
                return (bool)m_allowclosingonopentables;
            }
        }

        public bool ShowAreaOnTableSelect
        {
            get
            {
                if (!m_showareaontableselect.HasValue)
                {
                    string value = GetSettingFromDatabase("ShowAreaOnTableSelect");
                    // Same empty-means-false rule as AllowClosingOnOpenTables.
                    if (value == string.Empty)
                    {
                        m_showareaontableselect = false;
                    }
                    else
                    {
                        m_showareaontableselect = Convert.ToBoolean(value);
                    }
                }
                return (bool)m_showareaontableselect;
            }
        }

        public string UseAreas
        {
            get
            {
                if (m_useareas == null)
                {
                    string value = GetSettingFromDatabase("UseAreas");
                    // An empty value gives "0". Otherwise semicolons become commas, so "1;3" is
                    // cached as "1,3" and handed to the table-list query in ValidTableList.
                    if (value == string.Empty)
                    {
                        m_useareas = "0";
                    }
                    else
                    {
                        m_useareas = value.Replace(";", ",");
                    }
                }
                return m_useareas;
            }
        }
        /// <summary>
        /// Not cached, so it reflects the current user settings on every read. A mobile host, or a
        /// user with no areas, falls back to UseAreas; otherwise the user's areas are joined with
        /// commas, so areas 2 and 5 give "2,5".
        /// </summary>
        public string UserSettingAreas
        {
            get
            {
                if (IsMobileHost)
                {
                    return UseAreas;
                }

                if (UserSettings.Areas.Count == 0)
                {
                    return UseAreas;
                }

                return string.Join(",", UserSettings.Areas.ToArray());
            }
        }

        public List<int> ValidTableList
        {
            get
            {
                // Built once from the table-list query for UseAreas on the local database. Later
                // reads return the same List instance, so any change a caller makes to it persists
                // in the cache.
                if (m_validTableList == null)
                {
                    m_validTableList = new List<int>();
                    DataTable dt = GlobalVars.DataBase.ExecuteGetDataTable(GlobalVars.SQLCommand.TableList(UseAreas), DataBase.DatabaseType.LocaleDatabase);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each row's ID_Table column is converted to int; the ids are copied into
                        // the list before the DataTable is disposed.
                        m_validTableList.Add(Convert.ToInt32(dr["ID_Table"]));
                    }
                    dt.Dispose();
                }
                return m_validTableList;
            }
        }

        public int TableRows
        {
            get
            {
                if (!m_tablerows.HasValue)
                {
                    string value = GetSettingFromDatabase("TableRows");
                    // An empty value gives 0.
                    if (value == string.Empty)
                    {
                        m_tablerows = 0;
                    }
                    else
                    {
                        m_tablerows = Convert.ToInt32(value);
                    }
                }
                return (int)m_tablerows;
            }
        }

        public int TableWarningMinutes
        {
            get
            {
                if (!m_tablewarningminutes.HasValue)
                {
                    try
                    {
                        m_tablewarningminutes = Convert.ToInt32(GetSettingFromDatabase("TableWarningMinutes"));
                    }
                    catch
                    {
                        // Any conversion error, including a blank value, falls back to 30.
                        m_tablewarningminutes = 30;
                    }
                }
                return (int)m_tablewarningminutes;
            }
        }

        public bool TableFirst
        {
            get
            {
                if (!m_tablefirst.HasValue)
                {
                    try
                    {
                        // TableBooking is read only when the stored flag is true, because &&
                        // short-circuits. An exception from TableBooking's own conversion is also
                        // caught here, giving false while TableBooking itself stays unloaded.
                        m_tablefirst = Convert.ToBoolean(GetSettingFromDatabase("TableFirst")) && TableBooking;
                    }
                    catch
                    {
                        m_tablefirst = false;
                    }
                }
                return (bool)m_tablefirst;
            }
        }

        public int MaxLockTime
        {
            get
            {
                if (!m_maxLockTime.HasValue)
                {
                    // The result comes from int.TryParse. A value that fails to parse falls back
                    // to 5.
                    int returnValue = 5;
                    if (!int.TryParse(GetSettingFromDatabase("MaxLockTime"), out returnValue))
                    {
                        // TryParse writes 0 to returnValue on failure, so the fallback must be
                        // reassigned after the call; without this line a bad value would yield 0.
                        returnValue = 5;
                    }
                    m_maxLockTime = returnValue;
                }

                return (int)m_maxLockTime;
            }
        }

        public bool AllowTableCustomerSharing
        {
            get
            {
                if (!m_allowTableCustomerSharing.HasValue)
                {
                    try
                    {
                        // Same gating as TableFirst: sharing is on only when both the stored flag
                        // and TableBooking are true, and any conversion error yields false.
                        m_allowTableCustomerSharing = Convert.ToBoolean(GetSettingFromDatabase("AllowTableCustomerSharing")) && TableBooking;
                    }
                    catch
                    {
                        m_allowTableCustomerSharing = false;
                    }
                }

                return (bool)m_allowTableCustomerSharing;
            }
        }


        #endregion
    }
}
