/*
 * Exposes stored configuration values for PDF layout, invoice e-mail and print-out text, cashier
 * locking, day close, payment categories and kiosk behaviour as read-only properties, most of them
 * built on a lookup by key through GetSettingFromDatabase. Most numeric and boolean properties
 * cache in nullable fields once HasValue is set, while string lookups are cached whenever the
 * result is non-null. Parsing rules differ from property to property: some fall back to a default
 * on empty input, some catch a failed parse, some compare against the literal "true", and others
 * let Convert throw. A few properties are derived from others, so reading them first triggers the
 * lookups they depend on. The two day-close dates skip the cache and query the database on every
 * access.
 */
using System;
using PdfSharp.Drawing;
using fiskaltrust.ifPOS.v0;

namespace privitix.classes
{
	public partial class Settings
	{
		#region Printing
			#region PDF
                /// <summary>
                /// The stored value is taken as millimetres and converted to PDF points, then
                /// truncated to int. An empty or missing value gives 5 as is, without that
                /// conversion.
                /// </summary>
                public int PDFLineSpace
                {
                    get
                    {
                        // Each getter in this class reads its key once and keeps the result in a
                        // backing field, so later changes in the database are not seen until a new
                        // instance is built.
                        if (!m_PDFLineSpace.HasValue)
                        {
                            string setting = GetSettingFromDatabase("PDFLineSpace", null);
                            // For example, a stored "3" is read as 3 mm, which
                            // XUnit.FromMillimeter turns into about 8.50 pt and the cast truncates
                            // to 8. Only whole millimetres are accepted; a value such as "2.5"
                            // makes Convert.ToInt32 throw and leaves the field unset.
                            if (string.IsNullOrEmpty(setting))
                                m_PDFLineSpace = 5;
                            else
                                m_PDFLineSpace = (int)XUnit.FromMillimeter(Convert.ToInt32(setting));
                        }
                            
                        // Both branches above assign the field, so .Value here can only be reached
                        // with a value set; a failed conversion has already thrown out of the
                        // getter.
                        return m_PDFLineSpace.Value;
                    }
                }

				/// <summary>
				/// Margins are in whole PDF points. A stored 20 becomes 20 mm ≈ 56.69 pt, truncated
				/// to 56. A non-numeric value throws from Convert.ToInt32 and nothing is cached, so
				/// the next access tries again.
				/// </summary>
				public int PDFPrintPaddingTop
				{
					get
                    {
                        // Top, bottom, left and right margins follow the same read, convert and
                        // truncate steps, each in its own field, so every side is set
                        // independently.
                        if (!m_PDFPrintPaddingTop.HasValue)
                        {
                            string setting = GetSettingFromDatabase("PDFPrintPaddingTop", null);
                            // Missing or empty gives the 20 mm default. Unlike the PDFLineSpace
                            // default, it goes through the same conversion as a stored value, so
                            // it ends as 56 pt.
                            if (string.IsNullOrEmpty(setting))
                                m_PDFPrintPaddingTop = (int)XUnit.FromMillimeter(20);
                            else
                                m_PDFPrintPaddingTop = (int)XUnit.FromMillimeter(Convert.ToInt32(setting));
                        }
						return m_PDFPrintPaddingTop.Value;
                    }
                }
				/// <summary>
				/// Bottom margin follows the same rules as the top. An empty key yields 56 pt, and
				/// a stored "10" yields 10 mm ≈ 28.35 pt, truncated to 28.
				/// </summary>
				public int PDFPrintPaddingBottom
				{
					get 
                    {
                        if (!m_PDFPrintPaddingBottom.HasValue)
                        {
                            string setting = GetSettingFromDatabase("PDFPrintPaddingBottom", null);
                            if (string.IsNullOrEmpty(setting))
                                m_PDFPrintPaddingBottom = (int)XUnit.FromMillimeter(20);
                            else
                                m_PDFPrintPaddingBottom = (int)XUnit.FromMillimeter(Convert.ToInt32(setting));
                        }
                        return m_PDFPrintPaddingBottom.Value; }
                }
				/// <summary>
				/// Left margin: a stored "15" gives 15 mm ≈ 42.52 pt, truncated to 42.
				/// </summary>
				public int PDFPrintPaddingLeft
				{
					get 
                    {
                        if (!m_PDFPrintPaddingLeft.HasValue)
                        {
                            string setting = GetSettingFromDatabase("PDFPrintPaddingLeft", null);
                            if (string.IsNullOrEmpty(setting))
                                m_PDFPrintPaddingLeft = (int)XUnit.FromMillimeter(20);
                            else
                                m_PDFPrintPaddingLeft = (int)XUnit.FromMillimeter(Convert.ToInt32(setting));
                        }
                        return m_PDFPrintPaddingLeft.Value; }
                }
				/// <summary>
				/// Right margin: a stored "0" is accepted and gives 0 pt. No lower or upper bound
				/// is applied to any of the four margins.
				/// </summary>
				public int PDFPrintPaddingRight
				{
					get
                    {
                        if (!m_PDFPrintPaddingRight.HasValue)
                        {
                            string setting = GetSettingFromDatabase("PDFPrintPaddingRight", null);
                            if (string.IsNullOrEmpty(setting))
                                m_PDFPrintPaddingRight = (int)XUnit.FromMillimeter(20);
                            else
                                m_PDFPrintPaddingRight = (int)XUnit.FromMillimeter(Convert.ToInt32(setting));
                        }
                        return m_PDFPrintPaddingRight.Value;
                    }
				}
			#endregion
		#endregion

		/// <summary>
		/// The sender text is returned exactly as stored, with no format check.
		/// </summary>
		public string EmailFrom
		{
            get 
            {
                // Only a non-null result is cached. If the lookup returns null, every access
                // queries the database again.
                if (m_emailFrom == null)
                    m_emailFrom = GetSettingFromDatabase("EmailFrom", null);
                return m_emailFrom; 
            }
		}

		/// <summary>
		/// Subject and body are cached in their own fields under the same null-only rule as
		/// EmailFrom, so an empty string is kept once read, while a null is looked up again.
		/// </summary>
		public string EmailSubject
		{
			get 
            {
                if (m_emailSubject == null) 
                    m_emailSubject = GetSettingFromDatabase("EmailSubject", null);
                return m_emailSubject;
            }
		}

		public string EmailBody
		{
			get 
            {
                if (m_emailBody == null)
                    m_emailBody = GetSettingFromDatabase("EmailBody", null);
                return m_emailBody;
            }
		}

        /// <summary>
        /// Decides how invoices go out. An empty value or "0" means JustPrint.
        /// </summary>
        public EmailInvoiceType EmailInvoices
        {
            get
            {
                if (!m_emailInvoices.HasValue)
                {
                    string setting = GetSettingFromDatabase("EmailInvoices", null);
                    
                    // The "0" check comes before any conversion, so JustPrint is chosen without
                    // parsing. Other text goes to Convert.ToInt32, which throws on non-numeric
                    // input such as "yes" and leaves the field unset for the next access.
                    if (string.IsNullOrEmpty(setting) || setting == "0")
                    {
                        m_emailInvoices = EmailInvoiceType.JustPrint;
                    }
                    else
                    {
                        // Any integer is cast to the enum without a range check, so values outside
                        // the defined members pass through unchanged.
                        m_emailInvoices = (EmailInvoiceType)Convert.ToInt32(setting);
                    }                        
                }
                return m_emailInvoices.Value;
            }
        }

        /// <summary>
        /// True as soon as the key holds any non-empty text. The text itself is not kept.
        /// </summary>
        public bool EmailInvoiceSubjectExists
        {
            get
            {
                if (!m_emailInvoiceSubjectExists.HasValue)
                {
                    // Only the presence of text is checked. A single space still counts as
                    // existing, since IsNullOrEmpty does not treat whitespace as empty.
                    if (string.IsNullOrEmpty(GetSettingFromDatabase("CTRL:InvoiceSubject", null)))
                    {
                        m_emailInvoiceSubjectExists = false;
                    }
                    else
                    {
                        m_emailInvoiceSubjectExists = true;
                    }
                }
                return m_emailInvoiceSubjectExists.Value;
            }
        }

        /// <summary>
        /// Convert.ToBoolean accepts "true"/"false" in any letter case and gives false for a null
        /// string. Any other text, including an empty string, throws. The catch turns that into
        /// true, so a garbled value enables printing.
        /// </summary>
        public bool PrintLoss
        {
            get
            {
                if (!m_printloss.HasValue)
                {
                    try
                    {
                        // The value set in the catch is cached like a parsed one, so the lookup is
                        // not repeated after a failed conversion. Any exception from the lookup
                        // itself is also turned into true.
                        m_printloss = Convert.ToBoolean(GetSettingFromDatabase("PrintLoss", null));
                    }
                    catch
                    {
                        m_printloss = true;
                    }
                }
                return m_printloss.Value;
            }
        }

        /// <summary>
        /// Same conversion and fallback as PrintLoss: a missing key gives false, while text such as
        /// "yes" or "1" throws and becomes true.
        /// </summary>
        public bool PrintOrder
        {
            get
            {
                if (!m_printorder.HasValue)
                {
                    try
                    {
                        m_printorder = Convert.ToBoolean(GetSettingFromDatabase("PrintOrder", null));
                    }
                    catch
                    {
                        m_printorder = true;
                    }
                }
                return m_printorder.Value;
            }
        }

        #region PrintOut
        /// <summary>
        /// The header, the four numbered lines and the footer are separate keys with separate
        /// fields. A key that returns null stays null and is looked up again on each access.
        /// </summary>
        public string InvPrintOutHeader
        {
            get 
            { 
                if (m_invprintoutheader == null) 
                    m_invprintoutheader = GetSettingFromDatabase("InvPrintOutHeader", null);
                return m_invprintoutheader;
            }
        }
        public string InvPrintOutLine1
        {
            get 
            { 
                if (m_invprintoutline1 == null)
                    m_invprintoutline1 = GetSettingFromDatabase("InvPrintOutLine1", null);
                return m_invprintoutline1;
            }
        }
        public string InvPrintOutLine2
        {
            get 
            {
                if (m_invprintoutline2 == null)
                    m_invprintoutline2 = GetSettingFromDatabase("InvPrintOutLine2", null);
                return m_invprintoutline2;
            }
        }
        public string InvPrintOutLine3
        {
            get 
            {
                if (m_invprintoutline3 == null)
                    m_invprintoutline3 = GetSettingFromDatabase("InvPrintOutLine3", null);
                return m_invprintoutline3;
            }
        }
        public string InvPrintOutLine4
        {
            get 
            { 
                if (m_invprintoutline4 == null) 
                    m_invprintoutline4 = GetSettingFromDatabase("InvPrintOutLine4", null);
                return m_invprintoutline4; 
            }
        }
        public string InvPrintOutFooter
        {
            get 
            { 
                if (m_invprintoutfooter == null)
                    m_invprintoutfooter = GetSettingFromDatabase("InvPrintOutFooter", null);
                return m_invprintoutfooter;
            }
        }
        /// <summary>
        /// The property name and the key differ: the text is read under "InvCopyDesc".
        /// </summary>
        public string InvoiceCopyDescription 
        {
            get
            { 
                if (m_invcopysesc == null)
                    m_invcopysesc = GetSettingFromDatabase("InvCopyDesc", null);
                return m_invcopysesc; 
            }
        }
        #endregion
        /// <summary>
        /// For example, a stored "%USERDATA%\menu" becomes the Documents path followed by \menu.
        /// The substitution happens once, and the expanded path is what gets cached.
        /// </summary>
        public string MenuImageFolder
        {
            get
            {
                // "%USERDATA%" in the stored path is replaced by the user's Documents folder.
                // Replace is called on the lookup result directly, so that result must not be null
                // here.
                if (m_menueimagefolder == null)
                    m_menueimagefolder = GetSettingFromDatabase("MenueImageFolder", null).Replace("%USERDATA%", System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
                return m_menueimagefolder;
            }
        }
        /// <summary>
        /// Example: a menu folder of "C:\img" gives "C:\img\categories". The backslash is appended
        /// literally, so a menu folder ending in a backslash produces a doubled separator.
        /// </summary>
        public string CategoryImageFolder
        {
            get
            {
                // Derived on every access, not cached. An empty or null menu folder gives null
                // instead of a bare "\categories" path.
                if (string.IsNullOrEmpty(MenuImageFolder))
                    return null;
                else
                    return MenuImageFolder + @"\categories";
            }
        }
        /// <summary>
        /// Returned as stored. No %USERDATA% substitution is applied here, unlike MenuImageFolder.
        /// </summary>
        public string LogoFileName
        {
            get
            {
                if (m_logofilename == null)
                    m_logofilename = GetSettingFromDatabase("LogoFileName", null);
                return m_logofilename; 
            }
        }

        /// <summary>
        /// Each descr* property reads a key of the same name and caches it under the null-only
        /// rule. None of them supplies a default, so a missing key yields null.
        /// </summary>
        public string descrCardNr
        {
            get 
            {
                if (m_descrcardnr == null)
                    m_descrcardnr = GetSettingFromDatabase("descrCardNr", null);
                return m_descrcardnr;
            }            
        }

        public string descrInvoiceNr
        {
            get 
            {
                if (m_descrinvoicenr == null)
                    m_descrinvoicenr = GetSettingFromDatabase("descrInvoiceNr", null);
                return m_descrinvoicenr; 
            }
        }

        public string descrpieces
        {
            get
            {
                if (m_descrpieces == null)
                    m_descrpieces = GetSettingFromDatabase("descrpieces", null);
                return m_descrpieces;
            }
        }

        public string descrmenuedesc
        {
            get 
            { 
                if (m_descrmenuedesc == null)
                    m_descrmenuedesc = GetSettingFromDatabase("descrmenuedesc", null);
                return m_descrmenuedesc;
            }
        }

        public string descrprice
        {
            get 
            { 
                if (m_descrprice == null)
                    m_descrprice = GetSettingFromDatabase("descrprice", null);
                return m_descrprice;
            }
        }

        public string descrtax
        {
            get 
            { 
                if (m_descrtax == null)
                    m_descrtax = GetSettingFromDatabase("descrtax", null);
                return m_descrtax;
            }
        }
        
        public string descrsum
        {
            get 
            {
                if (m_descrsum == null)
                    m_descrsum = GetSettingFromDatabase("descrsum", null);
                return m_descrsum;
            }
        }

        public string descrsupport
        {
            get 
            { 
                if (m_descrsupport == null)
                    m_descrsupport = GetSettingFromDatabase("descrsupport", null);
                return m_descrsupport;
            }
        }

        /// <summary>
        /// Convert.ToInt32 gives 0 for a null string and throws for empty or non-numeric text. When
        /// it throws, nothing is cached.
        /// </summary>
        public int colspieces
        {
            get 
            {
                if (!m_colspieces.HasValue)
                    m_colspieces = Convert.ToInt32(GetSettingFromDatabase("colspieces", null));
                return m_colspieces.Value;
            }
        }

        /// <summary>
        /// Same parsing as colspieces: null gives 0, while empty or non-numeric text throws and
        /// leaves the field unset.
        /// </summary>
        public int colsmenuedesc
        {
            get 
            {
                if (!m_colsmenuedesc.HasValue)
                    m_colsmenuedesc = Convert.ToInt32(GetSettingFromDatabase("colsmenuedesc", null));
                return m_colsmenuedesc.Value;
            }
        }

        public int TextBlockColumns
        {
            get
            {
                if (!m_textblockcolumns.HasValue)
                {
                    string setting = GetSettingFromDatabase("TextBlockColumns", null);

                    // Only an exact empty string falls back to 10 columns. A null result goes on
                    // to Convert.ToInt32 and yields 0.
                    if (setting == String.Empty)
                        setting = "10";

                    // A stored "12" gives 12. Whitespace-only text such as " " does not match the
                    // empty check and makes Convert.ToInt32 throw.
                    m_textblockcolumns = Convert.ToInt32(setting);
                }
                return m_textblockcolumns.Value;
            }
        }

        public int TextBlockRows
        {
            get
            {
                if (!m_textblockrows.HasValue)
                {
                    string setting = GetSettingFromDatabase("TextBlockRows", null);

                    // Only an exact empty string falls back to 3 rows. A null result yields 0.
                    if (setting == String.Empty)
                        setting = "3";

                    // Zero or negative values are not rejected; the stored number is cached as
                    // parsed.
                    m_textblockrows = Convert.ToInt32(setting);
                }
                return m_textblockrows.Value;
            }
        }

        /// <summary>
        /// There is no default: a missing key gives 0, as with colspieces and colsmenuedesc.
        /// </summary>
        public int colsprice
        {
            get 
            {
                if (!m_colsprice.HasValue)
                    m_colsprice = Convert.ToInt32(GetSettingFromDatabase("colsprice", null));
                return m_colsprice.Value;
            }
        }

        public bool PermitLoss
        {
            get
            {
                // The try covers both the check and the read. A failed parse sets the field to
                // true, so the permission is granted when the value cannot be read.
                try
                {
                    // The try also wraps the lookup, so an exception from GetSettingFromDatabase
                    // grants the permission too, not only a failed parse. After the catch, the
                    // field always holds a value.
                    if (!m_permitloss.HasValue)
                        m_permitloss = Convert.ToBoolean(GetSettingFromDatabase("PermitLoss", null));
                }
                catch { m_permitloss = true; }
                return m_permitloss.Value;
            }
        }

        /// <summary>
        /// Same pattern as PermitLoss: null gives false, while unreadable text or a failing lookup
        /// gives true, and either result is cached.
        /// </summary>
        public bool PermitCashbook
        {
            get
            {
                try
                {
                    if (!m_permitcashbook.HasValue)
                        m_permitcashbook = Convert.ToBoolean(GetSettingFromDatabase("PermitCashbook", null));
                }
                catch { m_permitcashbook = true; }
                return m_permitcashbook.Value;
            }
        }

        public bool PermitDeliveryNote
        {
            get
            {
                if (!m_permitDeliveryNote.HasValue)
                {
                    string setting = GetSettingFromDatabase("PermitDeliveryNote", null);
                    // Unlike PermitLoss, an empty value here means false. Text that is not a
                    // boolean still throws.
                    if (string.IsNullOrEmpty(setting))
                        m_permitDeliveryNote = false;                    
                    else
                        m_permitDeliveryNote = Convert.ToBoolean(setting);
                }
                return m_permitDeliveryNote.Value;
            }
        }

        /// <summary>
        /// A stored "False" in any letter case denies the permission, while an empty string grants
        /// it, because empty text throws in Convert.ToBoolean and the catch assigns true.
        /// </summary>
        public bool PermitClose
        {
            get
            {
                try
                {
                    if (!m_permitclose.HasValue)
                        m_permitclose = Convert.ToBoolean(GetSettingFromDatabase("PermitClose", null));
                }
                catch { m_permitclose = true; }
                return m_permitclose.Value;
            }
        }

        /// <summary>
        /// Read under the key "hasPreorder" with a lower-case h. A failed parse turns preorders on,
        /// since the catch assigns true.
        /// </summary>
        public bool HasPreorder
        {
            get
            {
                try
                {
                    if (!m_haspreorder.HasValue)
                        m_haspreorder = Convert.ToBoolean(GetSettingFromDatabase("hasPreorder", null));
                }
                catch { m_haspreorder = true; }
                return m_haspreorder.Value;
            }
        }

        /// <summary>
        /// Hour and minute are read under separate keys and are not checked against 0–23 or 0–59.
        /// </summary>
        public int PreorderupdHour
        {
            get 
            {
                // A missing key gives 0, and a stored "25" is returned as 25. Hour and minute are
                // cached in separate fields and never combined in this class.
                if (!m_preorderupdhour.HasValue)
                    m_preorderupdhour = Convert.ToInt32(GetSettingFromDatabase("Preorder.updHour", null));
                return m_preorderupdhour.Value;
            }
        }

        public int PreorderupdMin
        {
            get
            {
                if (!m_preorderupdmin.HasValue)
                    m_preorderupdmin = Convert.ToInt32(GetSettingFromDatabase("Preorder.updMin", null));
                return m_preorderupdmin.Value;
            }
        }

        /// <summary>
        /// PickUpRange and PickUpRangeStart are plain integer reads. Null gives 0, non-numeric text
        /// throws and is retried on the next access, and no relation between the two values is
        /// checked.
        /// </summary>
        public int PickUpRange
        {
            get 
            {
                if (!m_pickuprange.HasValue)
                    m_pickuprange = Convert.ToInt32(GetSettingFromDatabase("PickUpRange", null));
                return m_pickuprange.Value;
            }
        }

        public int PickUpRangeStart
        {
            get
            {
                if (!m_pickuprangestart.HasValue)
                    m_pickuprangestart = Convert.ToInt32(GetSettingFromDatabase("PickUpRangeStart", null));
                return m_pickuprangestart.Value;
            }
        }
        /// <summary>
        /// Kept as raw text; this getter neither interprets nor validates it.
        /// </summary>
        public string TestWebConnection
        {
            get 
            {
                if (m_testwebconnection == null)
                    m_testwebconnection = GetSettingFromDatabase("TestWebConnection", null);
                return m_testwebconnection;
            }
        }

        public bool lock_cashier
        {
            get
            {
                // No catch here. Text that is not a boolean throws on every access until it is
                // corrected. A null result gives false.
                if (!m_lock_cashier.HasValue)
                    m_lock_cashier = Convert.ToBoolean(GetSettingFromDatabase("lock_cashier", null));
                return m_lock_cashier.Value;
            }
        }

        public bool EasyUnlock
        {
            get 
            {
                if (!m_easyUnlock.HasValue)
                {
                    // Missing or empty means easy unlock is off.
                    string part = GetSettingFromDatabase("lock_easyUnlock",null);

                    if (string.IsNullOrEmpty(part))
                        m_easyUnlock = false;
                    else
                        m_easyUnlock = Convert.ToBoolean(part);
                }
                return m_easyUnlock.Value;
            }
        }

        /// <summary>
        /// Same rule as EasyUnlock, under its own key: missing or empty gives false, "TRUE" gives
        /// true, and "1" throws without caching.
        /// </summary>
        public bool EasyUnlockPassword
        {
            get
            {
                if (!m_easyUnlockPassword.HasValue)
                {
                    string part = GetSettingFromDatabase("lock_easyUnlockPassword", null);

                    if (string.IsNullOrEmpty(part))
                        m_easyUnlockPassword = false;
                    else
                        m_easyUnlockPassword = Convert.ToBoolean(part);
                }
                return m_easyUnlockPassword.Value;
            }
        }

        public bool LogoutOnTableSelect
        {
            get
            {
                if (!m_logoutOnTableSelect.HasValue)
                {
                    // The default is the reverse of the neighbouring flags: missing or empty means
                    // the cashier is logged out on table selection.
                    string part = GetSettingFromDatabase("LogoutOnTableSelect", null);

                    if (string.IsNullOrEmpty(part))
                        m_logoutOnTableSelect = true;
                    else
                        m_logoutOnTableSelect = Convert.ToBoolean(part);
                }
                return m_logoutOnTableSelect.Value;
            }
        }

        public int  lock_seconds
        {
            get 
            {
                if (!m_lock_seconds.HasValue)
                {
                    // Null gives 0, which the clamp raises to 2. So the lock interval is never
                    // below 2 seconds, e.g. a stored "1" becomes 2.
                    m_lock_seconds = Convert.ToInt32(GetSettingFromDatabase("lock_seconds", null));
                    // Negative values are raised too: a stored "-5" is cached as 2, while "30"
                    // passes through unchanged.
                    if (m_lock_seconds < 2)
                        m_lock_seconds = 2;
                }
                return m_lock_seconds.Value;
            }
        }

        /// <summary>
        /// Cached as raw text with no default. Nothing here ties it to lock_cardPort or
        /// lock_cardSetting.
        /// </summary>
        public string  lock_cardtype
        {
            get 
            {
                if (m_lock_cardtype == null)
                    m_lock_cardtype = GetSettingFromDatabase("lock_cardtype", null);
                return m_lock_cardtype;
            }
        }

        public int  lock_cardPort
        {
            get 
            {
                if (!m_lock_cardport.HasValue)
                {
                    // A failed parse gives port 0 instead of an exception.
                    try 
                    { 
                        // The fallback 0 is stored in the field, so after one failed parse every
                        // later access returns 0 without a new lookup.
                        m_lock_cardport = Convert.ToInt32(GetSettingFromDatabase("lock_cardPort", null)); 
                    }
                    catch { m_lock_cardport = 0; }
                }
                return m_lock_cardport.Value;
            }
        }

        /// <summary>
        /// Returned as stored; unlike lock_cardPort, nothing here parses it.
        /// </summary>
        public string  lock_cardSetting
        {
            get
            {
                if (m_lock_cardsetting == null)
                    m_lock_cardsetting = GetSettingFromDatabase("lock_cardSetting", null);
                return m_lock_cardsetting;
            }
        }

        /// <summary>
        /// No catch, unlike lock_cardPort. Non-numeric text throws on each access, and a missing
        /// key gives 0.
        /// </summary>
        public int  lock_cardWait
        {
            get
            {
                if (!m_lock_cardwait.HasValue)
                    m_lock_cardwait = Convert.ToInt32(GetSettingFromDatabase("lock_cardWait", null));
                return m_lock_cardwait.Value;
            }
        }

        public bool CheckUserBeforeBilling
        {
            get
            {
                if (!m_checkUserBeforeBilling.HasValue)
                {
                    string setting = GetSettingFromDatabase("CheckUserBeforeBilling", null);
                    // Empty or missing means no check. Otherwise Convert.ToBoolean decides, so
                    // "yes" throws and is not cached.
                    if (string.IsNullOrEmpty(setting))
                        m_checkUserBeforeBilling = false;
                    else
                        m_checkUserBeforeBilling = Convert.ToBoolean(setting);
                }
                return m_checkUserBeforeBilling.Value;
            }
        }

        public bool UseTimeTracker
        {
            get
            {
                if (!m_useTimeTracker.HasValue)
                {
                    // Time tracking depends on cashier locking. When lock_cashier is false, the
                    // UseTimeTracker key is never read and the result is false.
                    if (!lock_cashier)
                    {
                        m_useTimeTracker = false;
                    }
                    else
                    {
                        // Reached only after lock_cashier has been read and cached. An exception
                        // from lock_cashier's parse leaves this getter before this key is looked
                        // up.
                        string setting = GetSettingFromDatabase("UseTimeTracker", null);
                        if (string.IsNullOrEmpty(setting))
                            m_useTimeTracker = false;
                        else
                            m_useTimeTracker = Convert.ToBoolean(setting);
                    }
                }
                return m_useTimeTracker.Value;
            }
        }

        public bool AllowDayClose
        {
            get
            {
                // An exact, case-sensitive match with "true". "True", "TRUE" or "1" count as
                // false, unlike the Convert.ToBoolean getters above.
                if (!m_allowdayclose.HasValue) m_allowdayclose = (GetSettingFromDatabase("AllowDayClose", null) == "true") ? true : false;
                return m_allowdayclose.Value;
            }
        }

        /// <summary>
        /// Same literal "true" match as AllowDayClose. A null result compares unequal and gives
        /// false, and no text value can make the comparison throw.
        /// </summary>
        public bool SplitDayClose
        {
            get
            {
                if (!m_splitdayclose.HasValue) m_splitdayclose = (GetSettingFromDatabase("SplitDayClose", null) == "true") ? true : false;
                return m_splitdayclose.Value;
            }
        }

        /// <summary>
        /// Also an exact match: "True" or " true" with a leading space gives false.
        /// </summary>
        public bool AutoDayClose
        {
            get
            {
                if (!m_autodayclose.HasValue) m_autodayclose = (GetSettingFromDatabase("AutoDayClose", null) == "true") ? true : false;
                return m_autodayclose.Value;
            }
        }

        /// <summary>
        /// Same exact-match rule. Each day-close flag has its own key and field, so none of them
        /// implies another.
        /// </summary>
        public bool DayCloseWithOpenCustomer
        {
            get
            {
                if (!m_dayCloseWithOpenCustomer.HasValue) m_dayCloseWithOpenCustomer = (GetSettingFromDatabase("DayCloseWithOpenCustomer", null) == "true") ? true : false;
                return m_dayCloseWithOpenCustomer.Value;
            }
        }

        public bool CancelClosedInvoices
        {
            get
            {
                if (!m_cancelClosedInvoices.HasValue) m_cancelClosedInvoices = (GetSettingFromDatabase("CancelClosedInvoices", null) == "true") ? true : false;
                return m_cancelClosedInvoices.Value;
            }
        }

        public int DecimalPlaces
        {
            get
            {
                if (!m_decimalPlaces.HasValue)
                {
                    // Read under "CTRL:DecimalPlaces". A stored "3" gives 3, while "2.0" makes
                    // Convert.ToInt32 throw without caching.
                    string value = GetSettingFromDatabase("CTRL:DecimalPlaces", null);
                    // Missing or empty gives 2 decimal places.
                    m_decimalPlaces = string.IsNullOrEmpty(value) ? 2 : Convert.ToInt32(value);
                }
                return m_decimalPlaces.Value;
            }
        }

        public int DayCloseDelay
        {
            get
            {
                if (!m_dayclosedelay.HasValue)
                {
                    // No range is applied, so a negative number is returned as stored.
                    string value = GetSettingFromDatabase("CTRL:DayCloseDelay", null);
                    // Missing or empty gives a delay of 0.
                    m_dayclosedelay = string.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value);
                }
                return m_dayclosedelay.Value;
            }
        }

        /// <summary>
        /// Queried every time, not cached. Any failure, including a result that cannot be converted
        /// to a date, gives 1 Jan 2000, so callers see a day close far in the past instead of an
        /// exception.
        /// </summary>
        public DateTime LastDayClose
        {
            get
            {
                try
                {
                    return Convert.ToDateTime(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.LastDayClose, DataBase.DatabaseType.TransferDatabase));
                }
                catch
                {
                    // Callers comparing against this date cannot tell the fallback apart from a
                    // real day close on 1 Jan 2000.
                    return new DateTime(2000, 1, 1);
                }
            }
        }

        /// <summary>
        /// Same fallback as LastDayClose, but read from the local database instead of the transfer
        /// database.
        /// </summary>
        public DateTime LastPaymentControllDayClose
        {
            get
            {
                try
                {
                    return Convert.ToDateTime(GlobalVars.DataBase.ExecuteScalar(GlobalVars.SQLCommand.LastPaymentControllDayClose, DataBase.DatabaseType.LocaleDatabase));
                }
                catch
                {
                    return new DateTime(2000, 1, 1);
                }
            }
        }

        public bool PrintDayClose
        {
            get
            {
                if (!m_printdayclose.HasValue) m_printdayclose = (GetSettingFromDatabase("PrintDayClose", null) == "true") ? true : false;
                // The (bool) cast on the nullable gives the same result as .Value, and the line
                // above has always set the field by this point.
                return (bool)m_printdayclose;
            }
        }

        /// <summary>
        /// Exact "true" match, as in PrintDayClose. Hiding and printing use separate keys, so both
        /// can be true at once.
        /// </summary>
        public bool HideDayClose
        {
            get
            {
                if (!m_hidedayclose.HasValue) m_hidedayclose = (GetSettingFromDatabase("HideDayClose", null) == "true") ? true : false;
                return (bool)m_hidedayclose;
            }
        }

        /// <summary>
        /// No catch and no empty check: null gives false, while an empty string or other text
        /// throws and leaves the field unset.
        /// </summary>
        public bool DeleteSynchronisation
        {
            get 
            {
                if (!m_deletesynchronisation.HasValue)
                    m_deletesynchronisation = Convert.ToBoolean(GetSettingFromDatabase("DeleteSynchronisation", null));
                return m_deletesynchronisation.Value;
            }
        }

        /// <summary>
        /// lock_cardHeader, lock_cardPassword and lock_cardName are each cached as raw text under
        /// the null-only rule.
        /// </summary>
        public string lock_cardHeader
        {
            get
            {
                if (m_lock_cardheader == null)
                    m_lock_cardheader = GetSettingFromDatabase("lock_cardHeader", null);
                return m_lock_cardheader;
            }
        }

        public string lock_cardPassword
        {
            get 
            {
                if (m_lock_cardpassword == null)
                    m_lock_cardpassword = GetSettingFromDatabase("lock_cardPassword", null);
                return m_lock_cardpassword;
            }
        }

        public string lock_cardName
        {
            get 
            {
                if (m_lock_cardname == null)
                    m_lock_cardname = GetSettingFromDatabase("lock_cardName", null);
                return m_lock_cardname;
            }
        }

        /// <summary>
        /// lock_StartString and lock_LengthString are read as integers with no check between them.
        /// Null gives 0 for each, and a negative value is returned as stored.
        /// </summary>
        public int lock_StartString
        {
            get 
            {
                if (!m_lock_startstring.HasValue) 
                    m_lock_startstring = Convert.ToInt32(GetSettingFromDatabase("lock_StartString", null));
                return m_lock_startstring.Value;
            }
        }

        public int lock_LengthString
        {
            get 
            {
                if (!m_lock_lengthstring.HasValue)
                    m_lock_lengthstring = Convert.ToInt32(GetSettingFromDatabase("lock_LengthString", null));
                return m_lock_lengthstring.Value;
            }
        }

        /// <summary>
        /// A missing key gives 0. No minimum is applied, unlike lock_seconds.
        /// </summary>
        public int lock_maxErrors
        {
            get 
            {
                if (!m_lock_maxerrors.HasValue)
                    m_lock_maxerrors = Convert.ToInt32(GetSettingFromDatabase("lock_maxErrors", null));
                return m_lock_maxerrors.Value;
            }
        }

        /// <summary>
        /// Read under "unlock_CardNrs" and returned as one string; this getter does no splitting.
        /// </summary>
        public string UnlockCardNrs
        {
            get 
            {
                if (m_unlock_cardnrs==null)
                    m_unlock_cardnrs = GetSettingFromDatabase("unlock_CardNrs", null);
                return m_unlock_cardnrs;
            }
        }

        /// <summary>
        /// Read under the lower-case key "admin" and cached as text.
        /// </summary>
        public string Admin
        {
            get 
            {
                if (m_admin == null)
                    m_admin = GetSettingFromDatabase("admin", null);
                return m_admin;
            }
        }

        /// <summary>
        /// Convert.ToBoolean without a catch: null gives false, and other non-boolean text throws
        /// on every access.
        /// </summary>
        public bool prevDBAmount
        {
            get 
            {
                if (!m_prevdbamount.HasValue)
                    m_prevdbamount = Convert.ToBoolean(GetSettingFromDatabase("prevDBAmount", null));
                return m_prevdbamount.Value;
            }
        }

        public string prevoffldbPath
        {
            get
            {
                if (m_prevoffldbpath == null)
                    m_prevoffldbpath = GetSettingFromDatabase("prevoffldbPath", null);
                return m_prevoffldbpath;
            }
        }

        public string prevDBPayment_AmountDecrease
        {
            get 
            {
                // Every semicolon becomes a comma before caching, e.g. "1;2;3" becomes "1,2,3".
                // The cached value is the converted text, not the stored one.
                if (m_prevdbpayment_amountdecrease == null)
                    m_prevdbpayment_amountdecrease = GetSettingFromDatabase("prevDBPayment_AmountDecrease", null).Replace(";", ",");
                return m_prevdbpayment_amountdecrease;
            }
        }

        public string CashBookEntries
        {
            get 
            {
                // The reverse substitution of prevDBPayment_AmountDecrease: commas become
                // semicolons, so "a,b" is cached as "a;b".
                if (m_cashbookentries == null)
                    m_cashbookentries = GetSettingFromDatabase("CashBookEntries", null).Replace(",", ";");
                return m_cashbookentries;
            }
        }

        public bool CashBookOnline
        {
            get
            {
                if (!m_cashBookOnline.HasValue)
                {
                    string setting = GetSettingFromDatabase("CTRL:CashBookOnline", null);
                    // Read under "CTRL:CashBookOnline". Missing or empty gives false, and other
                    // text goes through Convert.ToBoolean, which throws if it is not a boolean.
                    if (string.IsNullOrEmpty(setting))
                        m_cashBookOnline = false;
                    else
                        m_cashBookOnline = Convert.ToBoolean(setting);
                }
                return m_cashBookOnline.Value;
            }
        }

        /// <summary>
        /// Read under the all-lower-case key "autocashless". Null gives false, and unreadable text
        /// throws.
        /// </summary>
        public bool autoCashless
        {
            get 
            {
                if (!m_autocashless.HasValue) 
                    m_autocashless = Convert.ToBoolean(GetSettingFromDatabase("autocashless", null));
                return m_autocashless.Value; 
            }
        }

        /// <summary>
        /// Integer read with no default or catch: null gives 0, and non-numeric text throws.
        /// </summary>
        public int AutoPaymentCategory
        {
            get 
            { 
                if (!m_autopaymentcategory.HasValue) 
                    m_autopaymentcategory = Convert.ToInt32(GetSettingFromDatabase("m_autopaymentcategory", null)); 
                return m_autopaymentcategory.Value;
            }
        }

        /// <summary>
        /// Read under "calcsupport", with the same Convert.ToBoolean rules as autoCashless, so an
        /// empty string throws here.
        /// </summary>
        public bool CalculateSupport
        {
            get 
            {
                if (!m_calcsupport.HasValue) 
                    m_calcsupport = Convert.ToBoolean(GetSettingFromDatabase("calcsupport", null));
                return m_calcsupport.Value; 
            }
        }

        public bool CalculateNetTotal
        {
            get
            {
                if (!m_calculateNetTotal.HasValue) 
                {
                    string setting = GetSettingFromDatabase("CalculateNetTotal", null);
                    // Empty or missing gives false, so unlike CalculateSupport this getter does
                    // not throw for an empty string.
                    if (string.IsNullOrEmpty(setting))
                        m_calculateNetTotal = false;
                    else
                        m_calculateNetTotal = Convert.ToBoolean(setting);
                }
                return m_calculateNetTotal.Value;
            }
        }

        public int RoundingPaymentCategory
        {
            get
            {
                if (!m_roundingPaymentCategory.HasValue)
                {
                    // Text that is not a whole number, such as "1.5", still throws from
                    // Convert.ToInt32 and is retried on the next access.
                    string setting = GetSettingFromDatabase("RoundingPaymentCategory", null);
                    // Missing or empty means category 0.
                    if (string.IsNullOrEmpty(setting))
                        m_roundingPaymentCategory = 0;
                    else
                        m_roundingPaymentCategory = Convert.ToInt32(setting);
                }
                return m_roundingPaymentCategory.Value;
            }
        }

        public bool SeparateCollectorByInvoice
        {
            get
            {
                if (!m_separateCollectorByInvoice.HasValue)
                {
                    string setting = GetSettingFromDatabase("SeparateCollectorByInvoice", null);
                    // Same empty-means-false rule as CalculateNetTotal; non-boolean text throws.
                    if (string.IsNullOrEmpty(setting))
                        m_separateCollectorByInvoice = false;
                    else
                        m_separateCollectorByInvoice = Convert.ToBoolean(setting);
                }
                return m_separateCollectorByInvoice.Value;
            }
        }

        /// <summary>
        /// Not cached itself. It reads HC150Folder on each access, and that property caches its own
        /// value once it is non-null.
        /// </summary>
        public bool HC150
        {
            get
            {
                // Only an exact empty folder string counts as off. Any other value of HC150Folder
                // makes this true.
                if (this.HC150Folder == String.Empty)
                    return false;
                else
                    return true;
            }
        }

        public string HC150Folder
        {
            get
            {
                if (m_hc150folder == null)
                    m_hc150folder = GetSettingFromDatabase("HC150Folder", null);
                return m_hc150folder;
            }
        }

        /// <summary>
        /// Does not consult HC150 or HC150Folder; the backup folder is read on its own key.
        /// </summary>
        public string HC150BackupFolder
        {
            get
            {
                if (m_hc150backupfolder == null)
                    m_hc150backupfolder = GetSettingFromDatabase("HC150BackupFolder", null);
                return m_hc150backupfolder;
            }
        }

        public int HC150ImportInterval
        {
            get
            {
                // The interval is used as stored, with no lower bound. Non-numeric text throws.
                if (!m_hc150importinterval.HasValue)
                    m_hc150importinterval = Convert.ToInt32(GetSettingFromDatabase("HC150ImportInterval", null));
                return m_hc150importinterval.Value;
            }
        }

        /// <summary>
        /// Cash and cashless categories are separate keys, with no check that they differ. Null
        /// gives 0 for either.
        /// </summary>
        public int HC150CashPaymentCategory
        {
            get
            {
                if (!m_hc150cashpaymentcategory.HasValue)
                    m_hc150cashpaymentcategory = Convert.ToInt32(GetSettingFromDatabase("HC150CashPaymentCategory", null));
                return m_hc150cashpaymentcategory.Value;
            }
        }

        public int HC150CashlessPaymentCategory
        {
            get
            {
                if (!m_hc150cashlesspaymentcategory.HasValue)
                    m_hc150cashlesspaymentcategory = Convert.ToInt32(GetSettingFromDatabase("HC150CashlessPaymentCategory", null));
                return m_hc150cashlesspaymentcategory.Value;
            }
        }

        /// <summary>
        /// Null gives 0, so a missing key is not the kiosk layout, while a stored "5" makes
        /// IsKioskLayout true.
        /// </summary>
        public int LayoutID
        {
            get
            {
                if (!m_layoutid.HasValue)
                    m_layoutid = Convert.ToInt32(GetSettingFromDatabase("LayoutID", null));
                return m_layoutid.Value;
            }
        }

        public bool IsKioskLayout
        {
            get
            {
                // A LayoutID of 5 selects kiosk mode. A failed LayoutID parse throws from here as
                // well.
                return (LayoutID == 5);
            }
        }
        public int KioskAutoCloseDelay
        {
            get
            {
                if (!m_kioskAutoCloseDelay.HasValue)
                {
                    int delay;
                    // TryParse never throws. Missing, empty or non-numeric values give 300, and a
                    // negative number is taken as stored.
                    if (!int.TryParse(GetSettingFromDatabase("KioskAutoCloseDelay", null), out delay))
                        delay = 300;
                    // For example, "abc" gives 300 and "45" gives 45. The result is cached either
                    // way, unlike the Convert-based getters, which cache nothing on failure.
                    m_kioskAutoCloseDelay = delay;
                }
                return m_kioskAutoCloseDelay.Value;
            }
        }

        public bool KioskCustomerOnly
        {
            get
            {
                if (!m_kioskCustomerOnly.HasValue)
                {
                    bool kioskCustomerOnly = false;
                    // TryParse sets the out value to false when parsing fails, so missing or
                    // unreadable text means false.
                    bool.TryParse(GetSettingFromDatabase("KioskCustomerOnly", null), out kioskCustomerOnly);
                    // bool.TryParse ignores letter case, so "TRUE" gives true, while "1" or "yes"
                    // give false instead of throwing.
                    m_kioskCustomerOnly = kioskCustomerOnly;
                }
                return m_kioskCustomerOnly.Value;
            }
        }

        public int KioskAutoCloseDelayNotEmpty
        {
            get
            {
                if (!m_kioskAutoCloseDelayNotEmpty.HasValue)
                {
                    int delay;
                    // Missing, empty or non-numeric values give 60.
                    if (!int.TryParse(GetSettingFromDatabase("KioskAutoCloseDelayNotEmpty", null), out delay))
                        delay = 60;
                    // Read and cached apart from KioskAutoCloseDelay, with its own default. No
                    // ordering between the two delays is enforced.
                    m_kioskAutoCloseDelayNotEmpty = delay;
                }
                return m_kioskAutoCloseDelayNotEmpty.Value;
            }
        }
	}
}
