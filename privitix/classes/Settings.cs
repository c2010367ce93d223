/*
 * Serves configuration values for a point-of-sale application as properties; most of them fetch a
 * named value through GetSettingFromDatabase on first read, convert it and keep it in a backing
 * field so later reads skip the lookup. Reference-type caches test for null and nullable caches
 * test HasValue, while RestaurantId uses 0 as its not-loaded marker. Several values are derived
 * from others: invoice number blocks from POSNR and MaxInvoiceNumber, central paths and archive
 * connection strings from MainDBPath, and the compact-on-close flags from a day count compared
 * with a backup file's age. User-related properties read GlobalVars.CurrentUser on every call, and
 * POSDescriptions queries the SQL connection in GlobalVars.DataBase directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using System.Data.OleDb;

namespace privitix.classes
{
    public partial class Settings
    {
		/// <summary>
		/// Joins the MainDBPath setting, a backslash and m_centraldatabasefilename, cached in
		/// m_centralpathdb; Transfer and CentralConnectionStringArchive also write this field with
		/// the same expression, so whichever runs first fills it.
		/// </summary>
		public string CentralDatabaseFullPath
		{
			get
			{
				if (m_centralpathdb == null)
				{
					string l_maindbpath = this.GetSettingFromDatabase("MainDBPath", null);
					// String concatenation treats a null MainDBPath as empty, so an unset path
					// yields a backslash followed by the file name alone.
					m_centralpathdb = l_maindbpath + "\\" + this.m_centraldatabasefilename;
				}
				return m_centralpathdb;
			}
		}
		public string CentralDatabaseBackupFullPath
		{
			get
			{
				// Drops the last four characters, which expects a four-character extension such as
				// ".mdb", then appends "_BACKUP_", today's date as yyyyMMdd and ".mdb";
				// central.mdb becomes central_BACKUP_ plus an eight-digit date and .mdb. Not
				// cached, so the date follows the calendar.
				return CentralDatabaseFullPath.Substring(0, CentralDatabaseFullPath.Length - 4) + "_BACKUP_" + DateTime.Today.ToString("yyyyMMdd") + ".mdb";
			}
		}
        /// <summary>
        /// Not cached; returns the connection string held in UserSettings on every read.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return UserSettings.Connection;
            }
        }

		public string DBName
		{
			get
			{
				string connection = UserSettings.Connection;
				// 16 is the length of "Initial Catalog=", so the substring starts just after the
				// equals sign; for "Data Source=srv;Initial Catalog=Shop;User ID=u" this leaves
				// "Shop;User ID=u".
				String init = connection.Substring(UserSettings.Connection.IndexOf("Initial Catalog=")+16);
				// Cutting at the first semicolon gives "Shop"; the catalog entry must be followed
				// by a semicolon, since IndexOf would return -1 and Substring would throw
				// ArgumentOutOfRangeException.
				init = init.Substring(0, init.IndexOf(";"));
				return init;
			}
		}
		/// <summary>
		/// Same extraction as DBName, applied to CentralConnectionString, with the same need for a
		/// semicolon after the catalog value.
		/// </summary>
		public string CentralDBName
		{
			get
			{
				string connection = CentralConnectionString;
				String init = connection.Substring(connection.IndexOf("Initial Catalog=") + 16);
				init = init.Substring(0, init.IndexOf(";"));
				return init;
			}
		}
		
        /// <summary>
        /// Decided once per instance from the CompactOnClose day count and the age of the local
        /// backup file.
        /// </summary>
        public bool CompactOnClose
        {
            get
            {
                if (!m_compactonclose.HasValue)
                {
                    // Wenn der Schalter nicht gesetzt wird, Kompakt wie bisher IMMER machen
                    int days = -1;
                    // Convert.ToInt32 turns a null string into 0 and throws FormatException for
                    // non-numeric text, which nothing here catches.
                    days = System.Convert.ToInt32(this.GetSettingFromDatabase("CompactOnClose", null));
                    // 0 compacts on every close; a positive count compacts only when the backup is
                    // missing or older than that many days; a negative count disables compaction.
                    if (days == 0)
                    {
                        m_compactonclose = true;
                    }
                    else if (days > 0)
                    {
                        FileInfo fi = new FileInfo(this.DatabaseBackupFullPath);
                        if (fi.Exists)
                        {
                            // With days = 7, a backup written three days ago is newer than now
                            // minus seven days, so compaction is skipped; one written ten days ago
                            // triggers it.
                            if (fi.LastWriteTime > DateTime.Now.AddDays(-days))
                            {
                                m_compactonclose = false;
                            }
                            else
                            {
                                m_compactonclose = true;
                            }
                        }
                        else
                        {
                            m_compactonclose = true;
                        }
                    }
                    else
                    {
                        m_compactonclose = false;
                    }
                }
                return m_compactonclose.Value;
            }
        }

		/// <summary>
		/// Same day-count rule as CompactOnClose, using CompactCDBOnClose and the central backup
		/// file, but only when Transfer is true; without a MainDBPath the result is false.
		/// </summary>
		public bool CompactCentralOnClose
		{
			get
			{
				if (!m_compactcentralonclose.HasValue)
				{
					if (!Transfer)
					{
						m_compactcentralonclose = false;
					}
					else
					{
						// Wenn der Schalter nicht gesetzt wird, Kompakt wie bisher IMMER machen
						int days = -1;
						days = System.Convert.ToInt32(this.GetSettingFromDatabase("CompactCDBOnClose", null));
						if (days == 0)
						{
							m_compactcentralonclose = true;
						}
						else if (days > 0)
						{
							// CentralDatabaseBackupFullPath contains today's date, so only a
							// backup file named for today is checked; without one Exists is false
							// and compaction is chosen.
							FileInfo fi = new FileInfo(this.CentralDatabaseBackupFullPath);
							if (fi.Exists)
							{
								if (fi.LastWriteTime > DateTime.Now.AddDays(-days))
								{
									m_compactcentralonclose = false;
								}
								else
								{
									m_compactcentralonclose = true;
								}
							}
							else
							{
								m_compactcentralonclose = true;
							}
						}
						else
						{
							m_compactcentralonclose = false;
						}
					}
				}
				return m_compactcentralonclose.Value;
			}
		}

		public string ConnectionStringArchive
		{
			get
			{
				// Not cached; points a Jet OLE DB connection at an archive file beside the local
				// database, so local.mdb becomes local_archive.mdb.
				return "Jet OLEDB:Database Locking Mode=1;Data Source=\"" + this.DatabaseFullPath.Replace(".mdb", "_archive.mdb") + "\";Jet OLEDB:Engine Type=5;Provider=Microsoft.Jet.OLEDB.4.0;Mode=16;";
			}
		}

        public string POSConnectionPassword
        {
            get
            {
                // A null result leaves the cache null, so the next read queries the setting again.
                if (m_posconnectionpassword == null)
                {
                    m_posconnectionpassword = this.GetSettingFromDatabase("POSConnectionPassword", null);
                }
                return m_posconnectionpassword;
            }
        }

        /// <summary>
        /// True when MainDBPath is non-empty; it also refreshes m_centralpathdb as a side effect.
        /// </summary>
        [Obsolete]
		public bool Transfer
		{
			get
			{
				if (!m_transfer.HasValue)
				{
					string l_maindbpath = this.GetSettingFromDatabase("MainDBPath", null);
					this.m_centralpathdb = l_maindbpath + "\\" + this.m_centraldatabasefilename;
					// A null MainDBPath throws NullReferenceException at this Length check.
					if (l_maindbpath.Length > 0)
					{
						m_transfer = true;
					}
					else
					{
						m_transfer = false;
					}
				}
				return m_transfer.Value;
			}
		}
		public string CentralConnectionString
		{
			get
			{
				if (m_centralconnectionstring == null)
				{
					string l_centralconnectionstring = this.GetSettingFromDatabase("CentralConnectionString", null);
					// An empty value is cached as empty, so CentralDBName then works on an empty
					// string.
					if (l_centralconnectionstring.Length > 0)
					{
						m_centralconnectionstring = l_centralconnectionstring;
					}
					else
					{
						m_centralconnectionstring = string.Empty;
					}
				}
				return m_centralconnectionstring;
			}
		}

        public string MapTransferDrive
        {
            get
            {
                // Plain cache of the raw setting; a null result is fetched again on the next read.
                if (m_maptransferdrive == null)
                {
                    m_maptransferdrive = this.GetSettingFromDatabase("MapTransferDrive", null);
                }
                return m_maptransferdrive;
            }
        }
		/// <summary>
		/// Cached archive connection string for the central database, or an empty string when
		/// MainDBPath is unset.
		/// </summary>
		public string CentralConnectionStringArchive
		{
			get
			{
				if (m_centralconnectionstringarchive == null)
				{
					string l_maindbpath = this.GetSettingFromDatabase("MainDBPath", null);
					// Refreshing m_centralpathdb first means the CentralDatabaseFullPath call
					// below reuses this value instead of reading the setting again.
					this.m_centralpathdb = l_maindbpath + "\\" + this.m_centraldatabasefilename;
					if (l_maindbpath.Length > 0)
					{
						m_centralconnectionstringarchive = "Jet OLEDB:Database Locking Mode=1;Data Source=\"" + this.CentralDatabaseFullPath.Replace(".mdb", "_archive.mdb") + "\";Jet OLEDB:Engine Type=5;Provider=Microsoft.Jet.OLEDB.4.0;Mode=16;";
					}
					else
					{
						m_centralconnectionstringarchive = string.Empty;
					}
				}
				return m_centralconnectionstringarchive;
			}
		}

        public bool PreventSleep
        {
            get
            {
                if (!m_preventSleep.HasValue)
                {
                    string l_preventSleep = this.GetSettingFromDatabase("PreventSleep", null);
                    // Only null, empty or "false" in any case switch it off; "0" or "no" counts as
                    // true.
                    if (l_preventSleep == null || l_preventSleep == "" || l_preventSleep.ToLower() == "false")
                    {
                        m_preventSleep = false;
                    }
                    else
                    {
                        m_preventSleep = true;
                    }
                }
                return m_preventSleep.Value;
            }
        }

        public bool PrintAsynch
        {
            get
            {
                if (!m_printAsynch.HasValue)
                {
                    string l_printAsynch = this.GetSettingFromDatabase("PrintAsynch", null);
                    // Defaults to on: null, empty or "true" in any case enable it, unless this is
                    // a mobile host; text such as "false" or "1" disables it. IsMobileHost is read
                    // once and its effect cached.
                    if (!IsMobileHost && (l_printAsynch == null || l_printAsynch == "" || l_printAsynch.ToLower() == "true"))
                    {
                        m_printAsynch = true;
                    }
                    else
                    {
                        m_printAsynch = false;
                    }
                }
                return m_printAsynch.Value;
            }
        }

        public bool PrintProductionByPiece
        {
            get
            {
                if (!m_printProductionByPiece.HasValue)
                {
                    string l_printProductionByPiece = this.GetSettingFromDatabase("PrintProductionByPiece", null);
                    // Same rule as PreventSleep: anything except null, empty or "false" enables
                    // it.
                    if (l_printProductionByPiece == null || l_printProductionByPiece == "" || l_printProductionByPiece.ToLower() == "false")
                    {
                        m_printProductionByPiece = false;
                    }
                    else
                    {
                        m_printProductionByPiece = true;
                    }
                }
                return m_printProductionByPiece.Value;
            }
        }
		/// <summary>
		/// 0 when unset, which InvoicePrintServerExists reads as no server; non-numeric text throws
		/// FormatException.
		/// </summary>
		public int InvoicePrintServerPort
		{
			get
			{
				if (!m_invoicePrintServerPort.HasValue)
				{
					string l_invoicePrintServerPort = this.GetSettingFromDatabase("InvoicePrintServerPort", null);
					if (l_invoicePrintServerPort == null || l_invoicePrintServerPort == "")
					{
						m_invoicePrintServerPort = 0;
					}
					else
					{
						m_invoicePrintServerPort = System.Convert.ToInt32(l_invoicePrintServerPort);
					}
				}
				return m_invoicePrintServerPort.Value;
			}
		}

        public string PrintServerUrl
        {
            get
            {
                if (m_printServerUrl == null)
                {
                    m_printServerUrl = this.GetSettingFromDatabase("PrintServerUrl", null);
                    // Adds a trailing slash to any non-empty URL that lacks one, so paths can be
                    // appended directly; an empty value stays empty and a null is fetched again
                    // next time.
                    if (!string.IsNullOrEmpty(m_printServerUrl) && !m_printServerUrl.EndsWith("/"))
                    {
                        m_printServerUrl += "/";
                    }
                }
                return m_printServerUrl;
            }
        }
        
		/// <summary>
		/// Reading this loads PrintServerUrl if needed; true for any non-empty URL.
		/// </summary>
		public bool PrintServerExists
		{
			get
			{
                return !string.IsNullOrEmpty(PrintServerUrl);
			}
		}

		/// <summary>
		/// Plain field, not loaded from settings; it holds whatever was last assigned.
		/// </summary>
		public string InvoicePrintServerIP
		{
			get
			{
				return m_invoicePrintServerIP;
			}
			set
			{
				m_invoicePrintServerIP = value;
			}
		}
		public bool InvoicePrintServerExists
		{
			get
			{
					// Only a positive port counts; 0 and negative values mean no invoice print
					// server.
					return InvoicePrintServerPort > 0;
			}
		}

		public string WatchERPDirectory
		{
			get
			{
				if (m_watchERPDirectory == null)
				{
					string l_watchERPDirectory = this.GetSettingFromDatabase("WatchERPDirectory", null);
					// Both branches store an empty or non-empty string alike; a null setting
					// passes the check and stays null, so it is fetched again.
					if (l_watchERPDirectory != string.Empty)
					{
						m_watchERPDirectory = l_watchERPDirectory;
					}
					else
					{
						m_watchERPDirectory = "";
					}
				}
				return m_watchERPDirectory;
			}
		}

		/// <summary>
		/// Builds a new CultureInfo from the cached WatchERPRegion name on every read, falling back
		/// to "de-AT" when the setting is empty.
		/// </summary>
		public System.Globalization.CultureInfo WatchERPCulture
		{
			get
			{
				if (m_watchERPRegion == null)
				{
					string l_watchERPRegion = this.GetSettingFromDatabase("WatchERPRegion", null);
					if (l_watchERPRegion != string.Empty)
					{
						m_watchERPRegion = l_watchERPRegion;
					}
					else
					{
						m_watchERPRegion = "de-AT";
					}
				}
				try
				{
					return new System.Globalization.CultureInfo(m_watchERPRegion);
				}
				catch (System.Globalization.CultureNotFoundException)
				{
					// Replacing the cached name means later reads go straight to the fallback
					// culture instead of failing again.
					m_watchERPRegion = "de-AT";
				}
				return new System.Globalization.CultureInfo(m_watchERPRegion);
			}
		}


		/// <summary>
		/// Each character of the setting is its own separator, so ";," splits on both; an empty
		/// setting falls back to ";".
		/// </summary>
		public char[] WatchERPDirectorySeperator
		{
			get
			{
				if (m_watchERPDirectorySeperator == null)
				{
					string l_watchERPDirectorySeperator = this.GetSettingFromDatabase("WatchERPDirectorySeperator", null);
					if (l_watchERPDirectorySeperator == string.Empty)
					{
						l_watchERPDirectorySeperator = ";";
					}
					m_watchERPDirectorySeperator = l_watchERPDirectorySeperator.ToCharArray();
				}
				return m_watchERPDirectorySeperator;
			}
		}
		public int WatchERPDirectoryTimer
		{
			get
			{
				// The try covers both the lookup and the conversion, so a value such as "5s" ends
				// up as 5000 and that default is cached.
				try
				{
					if (!m_watchERPDirectoryTimer.HasValue)
					{
						string l_watchERPDirectoryTimer = this.GetSettingFromDatabase("WatchERPDirectoryTimer", null);
						if (l_watchERPDirectoryTimer != string.Empty)
						{
							m_watchERPDirectoryTimer = System.Convert.ToInt32(l_watchERPDirectoryTimer);
						}
						else
						{
							m_watchERPDirectoryTimer = 5000;
						}
					}
				}
				catch
				{
					m_watchERPDirectoryTimer = 5000;
				}
				return m_watchERPDirectoryTimer.Value;
			}
		}

		/// <summary>
		/// Defaults to 31 when the setting is empty; other values must be integer text.
		/// </summary>
		public int ArchiveDays
		{
			get
			{
				if (!m_archivedays.HasValue)
				{
					string l_archiveDays = this.GetSettingFromDatabase("ArchiveDays", null);
					if (l_archiveDays != string.Empty)
					{
						m_archivedays = System.Convert.ToInt32(l_archiveDays);
					}
					else
					{
						m_archivedays = 31;
					}
				}
				return m_archivedays.Value;
			}
		}

		/// <summary>
		/// Same rule as ArchiveDays: 31 when empty, otherwise converted as an integer.
		/// </summary>
		public int KeepBackupDays
		{
			get
			{
				if (!m_keepbackupdays.HasValue)
				{
					string l_keepBackupDays = this.GetSettingFromDatabase("KeepBackupDays", null);
					if (l_keepBackupDays != string.Empty)
					{
						m_keepbackupdays = System.Convert.ToInt32(l_keepBackupDays);
					}
					else
					{
						m_keepbackupdays = 31;
					}
				}
				return m_keepbackupdays.Value;
			}
		}

		public int RestaurantId
		{
			get
			{
				// Because 0 marks not loaded, a stored 0 or empty id queries the settings again on
				// every read, and assigning 0 through the setter forces a reload.
				if (m_restaurantid == 0)
				{
					string l_restaurantId = this.GetSettingFromDatabase("RestaurantId", null);
					if (l_restaurantId != string.Empty)
					{
						m_restaurantid = System.Convert.ToInt32(l_restaurantId);
					}
					else
					{
						m_restaurantid = 0;
					}
				}
				return m_restaurantid;
			}
			set
			{
				m_restaurantid = value;
			}
		}

		public string POS
		{
			get
			{
				if (m_pos == null)
				{
					string l_pos = this.GetSettingFromDatabase("POS", null);
					if (l_pos != string.Empty)
					{
                        // "1;2;3" becomes "1,2,3"; the setter stores its value without this
                        // replacement, and an empty setting yields "0".
                        l_pos = l_pos.Replace(";", ",");
						m_pos = l_pos;
					}
					else
					{
						m_pos = "0";
					}
				}
				return m_pos;
			}
			set
			{
				m_pos = value;
			}
		}

        public string UserPOS
        {
            get
            {
                // Not cached: on a mobile host or when the user has no points of sale this falls
                // back to POS, otherwise the user's list is joined with commas, giving the same
                // format, e.g. "2,5".
                if (IsMobileHost || UserSettings.PointOfSales.Count == 0)
                {
                    return this.POS;
                }
                else
                {
                    return String.Join(",", UserSettings.PointOfSales.ToArray());
                }
            }
        }

		/// <summary>
		/// Parses HideBuffetCategories once into integers and returns the same list instance, so
		/// changes made by callers persist.
		/// </summary>
		public List<int> HideBuffetCategoryList
		{
			get
			{
				if (m_hideBuffetCategoryList == null)
				{
					m_hideBuffetCategoryList = new List<int>();
					string l_hideBuffetcategories = this.HideBuffetCategories;
					if (!string.IsNullOrEmpty(l_hideBuffetcategories))
					{
						// Commas are turned back into semicolons so both split alike; "4,9" gives
						// [4, 9]. A doubled or trailing separator yields an empty piece, and
						// Convert.ToInt32("") throws FormatException after the list has already
						// been assigned.
						foreach (string id in l_hideBuffetcategories.Replace(",", ";").Split(';'))
						{
							m_hideBuffetCategoryList.Add(System.Convert.ToInt32(id));
						}
					}
				}
				return m_hideBuffetCategoryList;
			}
		}
		public string HideBuffetCategories
		{
			get
			{
				if (m_hideBuffetCategories == null)
				{
                    // Stored with commas; a null setting throws NullReferenceException at Replace.
                    m_hideBuffetCategories = this.GetSettingFromDatabase("HideBuffetCategories", null).Replace(";", ",");
				}
				return m_hideBuffetCategories;
			}
		}
		public string POSDescriptions
		{
			get
			{
				if (m_posdescriptions == null)
				{
					// ExecuteReader requires the shared connection to be open; the command and
					// reader are disposed after the loop.
					using (SqlCommand cmd1 = new SqlCommand(GlobalVars.SQLCommand.PosDescription, GlobalVars.DataBase.WBVSQLConnection))
					using (SqlDataReader rd1 = cmd1.ExecuteReader())
					while (rd1.Read())
					{
						// The comma goes in only once text exists, so rows "Bar" and "Terrace"
						// give "Bar,Terrace"; with no rows the field stays null and the next read
						// queries again.
						if (m_posdescriptions != null && m_posdescriptions.Length > 0)
						{
							m_posdescriptions += ",";
						}
						m_posdescriptions += rd1["ContactPosDesc"].ToString();
					}
				}
				return m_posdescriptions;
			}
			set
			{
				m_posdescriptions = value;
			}
		}

		public int POSNR
		{
			get
			{
				if (!m_posnr.HasValue)
				{
					// Empty means 0; the setter does not reset the invoice numbers already cached
					// from the old value.
					string l_posnr = this.GetSettingFromDatabase("POSNR", null);
					if (l_posnr != string.Empty)
					{
						m_posnr = System.Convert.ToInt32(l_posnr);
					}
					else
					{
						m_posnr = 0;
					}
				}
				return m_posnr.Value;
			}
			set
			{
				m_posnr = value;
			}
		}

		public long MaxInvoiceNumber
		{
			get
			{
				if (!m_maxinvoicenr.HasValue)
				{
					// Size of each POS number block; ToInt32 means the setting must fit an int
					// even though the property is long, and empty gives 10,000,000.
					string l_maxinvoicenr = this.GetSettingFromDatabase("MaxInvoiceNr", null);
					if (l_maxinvoicenr != string.Empty)
					{
						m_maxinvoicenr = System.Convert.ToInt32(l_maxinvoicenr);
					}
					else
					{
						m_maxinvoicenr = 10000000;
					}
				}
				return m_maxinvoicenr.Value;
			}
		}

		public long FirstInvoiceNumber
		{
			get
			{
				if (!m_firstinvoicenr.HasValue)
				{
					// POSNR is promoted to long before multiplying; with POSNR 3 and the default
					// block size this is 30,000,001.
					m_firstinvoicenr = this.POSNR * this.MaxInvoiceNumber + 1;
				}
				return m_firstinvoicenr.Value;
			}
		}

		public long LastInvoiceNumber
		{
			get
			{
				if (!m_lastinvoicenr.HasValue)
				{
					// With POSNR 3 this is 4 × 10,000,000 − 1 = 39,999,999, the top of that point
					// of sale's block.
					m_lastinvoicenr = (this.POSNR + 1) * this.MaxInvoiceNumber - 1;
				}
				return m_lastinvoicenr.Value;
			}
		}

		public long CurrentInvoiceNumber
		{
			get
			{
				if (!m_currentinvoicenr.HasValue)
				{
					string l_currentinvoicenr = this.GetSettingFromDatabase("CurrentInvoiceNr", null);
					if (l_currentinvoicenr != string.Empty)
					{
						m_currentinvoicenr = System.Convert.ToInt64(l_currentinvoicenr);
					}
					else
					{
						// An unset counter starts at POSNR × MaxInvoiceNumber, one below
						// FirstInvoiceNumber, e.g. 30,000,000 for POSNR 3; the cached value is not
						// updated here.
						m_currentinvoicenr = (System.Convert.ToInt64(this.POSNR)) * this.MaxInvoiceNumber;
					}
				}
				return m_currentinvoicenr.Value;
			}
		}
        public long CurrentDeliveryNumber
		{
			get
			{
                if (!m_currentDeliveryNumber.HasValue)
				{
                    string l_currentDeliveryNumber = this.GetSettingFromDatabase("CurrentDeliveryNumber", null);
                    if (l_currentDeliveryNumber != string.Empty)
					{
                        m_currentDeliveryNumber = System.Convert.ToInt64(l_currentDeliveryNumber);
					}
					else
					{
                        // Same default as the invoice counter, so an unset delivery counter also
                        // starts at the bottom of the POSNR block.
                        m_currentDeliveryNumber = (System.Convert.ToInt64(this.POSNR)) * this.MaxInvoiceNumber;
					}
				}
                return m_currentDeliveryNumber.Value;
			}
		}
		public int idRestaurant
		{
			get
			{
				if (!m_idrestaurant.HasValue)
				{
					// Reads the same RestaurantId setting with its own nullable cache and no empty
					// check, so empty text throws FormatException and the RestaurantId setter does
					// not affect it.
					m_idrestaurant = System.Convert.ToInt32(this.GetSettingFromDatabase("RestaurantId", null));
				}
				return m_idrestaurant.Value;
			}
		}
		public string DatabaseUser
		{
			get
			{
				// Read live on each call so it follows login changes; empty when nobody is logged
				// in.
				if (GlobalVars.CurrentUser == null)
				{
					return string.Empty;
				}
				return GlobalVars.CurrentUser.UserName;
			}
		}
		public int DatabaseUserNumber
		{
			get
			{
				// 0 when nobody is logged in or the user has no UserNr.
				if (GlobalVars.CurrentUser == null)
				{
					return 0;
				}
				if (GlobalVars.CurrentUser.UserNr.HasValue == false)
				{
					return 0;
				}
				return GlobalVars.CurrentUser.UserNr.Value;
			}
		}
		public int UserId
		{
			get
			{
				// 0 when nobody is logged in; otherwise the current user's Id.
				if (GlobalVars.CurrentUser == null)
				{
					return 0;
				}
				return GlobalVars.CurrentUser.Id;
			}
		}

		public long UserAuthorization
		{
			get
			{
				// 0 when nobody is logged in; otherwise the user's offline POS authorization
				// value.
				if (GlobalVars.CurrentUser == null)
				{
					return 0;
				}
				return GlobalVars.CurrentUser.OfflinePOSAuthorizationType;
			}
		}
		public string RestaurantDesc
		{
			get
			{

				if (m_restaurantdesc == null)
				{
					m_restaurantdesc = this.GetSettingFromDatabase("RestaurantDesc", null);
				}
				return m_restaurantdesc;
			}
		}

		public string Header
		{
			get
			{

				if (m_headerstr == null)
				{
					m_headerstr = this.GetSettingFromDatabase("headerstr", null);
				}
				return m_headerstr;
			}
		}

		public string ExportPath
		{
			get
			{
				if (m_exportpath == null)
				{
					// Upper-casing first lets "%userdata%" match in any case but also upper-cases
					// the rest; the Personal folder path is inserted afterwards and keeps its own
					// casing.
					m_exportpath = this.GetSettingFromDatabase("ExportPath", null).ToUpper().Replace("%USERDATA%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
				}
				return m_exportpath;
			}
		}

		public bool AllowPosExport
		{
			get
			{
				if (!m_allowposexport.HasValue)
				{
					// Exact, case-sensitive match: "True" or "TRUE" gives false.
					if (GetSettingFromDatabase("AllowPosExport", null) == "true")
					{
						m_allowposexport = true;
					}
					else
					{
						m_allowposexport = false;
					}
				}
				return m_allowposexport.Value;
			}
		}

		public bool EmployeeControl
		{
			get
			{
				if (!m_employeecontrol.HasValue)
				{
					// Same case-sensitive "true" match as AllowPosExport.
					if (GetSettingFromDatabase("EmployeeControl", null) == "true")
					{
						m_employeecontrol = true;
					}
					else
					{
						m_employeecontrol = false;
					}
				}
				return m_employeecontrol.Value;
			}
		}

		public bool CardBook
		{
			get
			{
				if (!m_cardbook.HasValue)
				{
					// Same case-sensitive "true" match; any other text means false.
					if (GetSettingFromDatabase("CardBook", null) == "true")
					{
						m_cardbook = true;
					}
					else
					{
						m_cardbook = false;
					}
				}
				return m_cardbook.Value;
			}
		}
		public string CardType
		{
			get
			{
				if (m_cardtype == null)
				{
					// Lower-cased once here; a null setting throws NullReferenceException.
					m_cardtype = this.GetSettingFromDatabase("cardtype", null).ToLower();
				}
				return m_cardtype;
			}
		}

		public bool DisplayAvailableAmount
		{
			get
			{
				// Not cached; only the card types "quickinformacr" and "nfc" hide the available
				// amount, any other value, empty included, shows it.
				if ((this.CardType.ToLower() == "quickinformacr") || (this.CardType.ToLower() == "nfc"))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}
		public short CardPort
		{
			get
			{
				if (!m_cardport.HasValue)
				{
					// Convert.ToInt16 gives 0 for null, throws for empty or non-numeric text and
					// overflows outside -32768 to 32767.
					m_cardport = System.Convert.ToInt16(this.GetSettingFromDatabase("cardPort", null));
				}
				return m_cardport.Value;
			}
		}
		public string CardSetting
		{
			get
			{
				if (m_cardsetting == null)
				{
					m_cardsetting = this.GetSettingFromDatabase("cardSetting", null);
				}
				return m_cardsetting;
			}
		}

		public int CardWait
		{
			get
			{
				if (!m_cardwait.HasValue)
				{
					// Convert.ToInt32 gives 0 for a null setting and throws for empty or
					// non-numeric text.
					m_cardwait = System.Convert.ToInt32(this.GetSettingFromDatabase("cardWait", null));
				}
				return m_cardwait.Value;
			}
		}

		public int CardTimeOut
		{
			get
			{
				if (!m_cardtimeout.HasValue)
				{
					string l_cardtimeout = this.GetSettingFromDatabase("CardTimeOut", null);
					// Defaults to 20 when the setting is empty.
					if (l_cardtimeout != string.Empty)
					{
						m_cardtimeout = System.Convert.ToInt32(l_cardtimeout);
					}
					else
					{
						m_cardtimeout = 20;
					}
				}
				return m_cardtimeout.Value;
			}
		}

		public string CardHeader
		{
			get
			{
				if (m_cardheader == null)
				{
					m_cardheader = this.GetSettingFromDatabase("CardHeader", null);
				}
				return m_cardheader;
			}
		}
		public string CardPassword
		{
			get
			{
				if (m_cardpassword == null)
				{
					m_cardpassword = this.GetSettingFromDatabase("cardPassword", null);
				}
				return m_cardpassword;
			}
		}

		public string Section
		{
			get
			{
				if (m_section == null)
				{
					m_section = this.GetSettingFromDatabase("section", null);
				}
				return m_section;
			}
		}
		public string CardName
		{
			get
			{
				if (m_cardname == null)
				{
					m_cardname = this.GetSettingFromDatabase("cardName", null);
				}
				return m_cardname;
			}
		}
		public string Prefix
		{
			get
			{
				if (m_prefix == null)
				{
					m_prefix = this.GetSettingFromDatabase("Prefix", null);
				}
				return m_prefix;
			}
		}
		public string Suffix
		{
			get
			{
				if (m_suffix == null)
				{
					m_suffix = this.GetSettingFromDatabase("Suffix", null);
				}
				return m_suffix;
			}
		}
		public bool QuickGetID
		{
			get
			{
				if (!m_quickgetid.HasValue)
				{
					// Convert.ToBoolean accepts "true" or "false" in any case, gives false for
					// null and throws FormatException for anything else.
					m_quickgetid = System.Convert.ToBoolean(this.GetSettingFromDatabase("QuickGetID", null));
				}
				return m_quickgetid.Value;
			}
		}

		public short StartString
		{
			get
			{
				if (!m_startstring.HasValue)
				{
					// Must be integer text within the short range.
					m_startstring = System.Convert.ToInt16(this.GetSettingFromDatabase("StartString", null));
				}
				return m_startstring.Value;
			}
		}
		public short LengthString
		{
			get
			{
				if (!m_lengthstring.HasValue)
				{
					// Must be integer text within the short range.
					m_lengthstring = System.Convert.ToInt16(this.GetSettingFromDatabase("LengthString", null));
				}
				return m_lengthstring.Value;
			}
		}

		public bool HexToDec
		{
			get
			{
				if (!m_hextodec.HasValue)
				{
					// Parsed with Convert.ToBoolean, like QuickGetID.
					m_hextodec = System.Convert.ToBoolean(this.GetSettingFromDatabase("HexToDec", null));
				}
				return m_hextodec.Value;
			}
		}

		public int MaxCardAmount
		{
			get
			{
				if (!m_maxcardamount.HasValue)
				{
					// Convert.ToInt32: null gives 0, non-numeric text throws.
					m_maxcardamount = System.Convert.ToInt32(this.GetSettingFromDatabase("MaxCardAmount", null));
				}
				return m_maxcardamount.Value;
			}
		}

		public int MinCardAmount
		{
			get
			{
				if (!m_mincardamount.HasValue)
				{
					// Convert.ToInt32: null gives 0, non-numeric text throws.
					m_mincardamount = System.Convert.ToInt32(this.GetSettingFromDatabase("MinCardAmount", null));
				}
				return m_mincardamount.Value;
			}
		}
		public int maxErrors
		{
			get
			{
				if (!m_maxerrors.HasValue)
				{
					// Convert.ToInt32: null gives 0, non-numeric text throws.
					m_maxerrors = System.Convert.ToInt32(this.GetSettingFromDatabase("maxErrors", null));
				}
				return m_maxerrors.Value;
			}
		}
		public string Line1
		{
			get
			{
				if (m_line1 == null)
				{
					m_line1 = this.GetSettingFromDatabase("Line1", null);
				}
				// Null or empty falls back to "Kassa", and the fallback is written into the cache
				// so later reads skip the lookup.
				if (m_line1 == null || m_line1 == string.Empty)
				{
					m_line1 = "Kassa";
				}
				return m_line1;
			}
		}
		public string Line2
		{
			get
			{
				if (m_line2 == null)
				{
					m_line2 = this.GetSettingFromDatabase("Line2", null);
				}
				// Same fallback to "Kassa" as Line1.
				if (m_line2 == null || m_line2 == string.Empty)
				{
					m_line2 = "Kassa";
				}
				return m_line2;
			}
		}
		public string PrintLine1
		{
			get
			{
				if (m_printline1 == null)
				{
					m_printline1 = this.GetSettingFromDatabase("PrintLine1", null);
				}
				// Same fallback pattern as Line1 with its own default text.
				if (m_printline1 == null || m_printline1 == string.Empty)
				{
					m_printline1 = "Bezahlt mit kontaktlos paybox";
				}
				return m_printline1;
			}
		}
		public string PrintLine2
		{
			get
			{
				if (m_printline2 == null)
				{
					m_printline2 = this.GetSettingFromDatabase("PrintLine2", null);
				}
				// Same fallback pattern as Line1 with its own default text.
				if (m_printline2 == null || m_printline2 == string.Empty)
				{
					m_printline2 = "Secure Code";
				}
				return m_printline2;

			}
		}
		public bool ReverseSerial
		{
			get
			{
				if (!m_reverseserial.HasValue)
				{
					// Lower-cased before comparing, so "TRUE" counts; a null setting throws
					// NullReferenceException.
					m_reverseserial = this.GetSettingFromDatabase("ReverseSerial", null).ToLower() == "true";
				}
				return m_reverseserial.Value;
			}
		}
		public bool ReadSerial
		{
			get
			{
				if (!m_readserial.HasValue)
				{
					// Same case-insensitive "true" check as ReverseSerial.
					m_readserial = this.GetSettingFromDatabase("ReadSerial", null).ToLower() == "true";
				}
				return m_readserial.Value;
			}
		}

		public string AddCardIncreaseType
		{
			get
			{
				if (m_addcardincreasetype == null)
				{
					m_addcardincreasetype = this.GetSettingFromDatabase("AddCardIncreaseType", null);
				}
				return m_addcardincreasetype;
			}
		}

		public string VoucherTypes
		{
			get
			{
				if (m_vouchertypes == null)
				{
					m_vouchertypes = this.GetSettingFromDatabase("VoucherTypes", null);
				}
				return m_vouchertypes;
			}
		}

		public bool SelfService
		{
			get
			{
				if (!m_selfservice.HasValue)
				{
					// Parsed with Convert.ToBoolean, like QuickGetID.
					m_selfservice = System.Convert.ToBoolean(this.GetSettingFromDatabase("SelfService", null));
				}
				return m_selfservice.Value;
			}
		}

		public string PaymentCardType
		{
			get
			{
				if (m_paymentCardtype == null)
				{
					// Lower-cased once, like CardType.
					m_paymentCardtype = this.GetSettingFromDatabase("Paymentcardtype", null).ToLower();
				}
				return m_paymentCardtype;
			}
		}
		public short PaymentCardPort
		{
			get
			{
				if (!m_paymentCardport.HasValue)
				{
					// Same Int16 conversion rules as CardPort.
					m_paymentCardport = System.Convert.ToInt16(GetSettingFromDatabase("PaymentcardPort", null));
				}
				return m_paymentCardport.Value;
			}
		}

		public string PaymentCardSetting
		{
			get
			{
				if (m_paymentCardsetting == null)
				{
					m_paymentCardsetting = this.GetSettingFromDatabase("PaymentcardSetting", null);
				}
				return m_paymentCardsetting;
			}
		}

		public int PaymentCardWait
		{
			get
			{
				if (!m_paymentCardwait.HasValue)
				{
					// Convert.ToInt32: null gives 0, non-numeric text throws.
					m_paymentCardwait = System.Convert.ToInt32(this.GetSettingFromDatabase("PaymentcardWait", null));
				}
				return m_paymentCardwait.Value;
			}
		}

		public int PaymentCardTimeOut
		{
			get
			{
				if (!m_paymentCardtimeout.HasValue)
				{
					string l_paymentcardtimeout = this.GetSettingFromDatabase("PaymentCardTimeOut", null);
					// Defaults to 20 when empty.
					if (l_paymentcardtimeout != string.Empty)
					{
						m_paymentCardtimeout = System.Convert.ToInt32(l_paymentcardtimeout);
					}
					else
					{
						m_paymentCardtimeout = 20;
					}
				}
				return m_paymentCardtimeout.Value;
			}
		}

		public int PaymentMaxErrors
		{
			get
			{
				if (!m_paymentMaxerrors.HasValue)
				{
					string l_paymentmaxerrors = this.GetSettingFromDatabase("PaymentmaxErrors", null);
					// Defaults to 10 when empty.
					if (l_paymentmaxerrors != string.Empty)
					{
						m_paymentMaxerrors = System.Convert.ToInt32(l_paymentmaxerrors);
					}
					else
					{
						m_paymentMaxerrors = 10;
					}
				}
				return m_paymentMaxerrors.Value;
			}
		}

		public int PaymentMaxCardAmount
		{
			get
			{
				if (!m_paymentMaxcardamount.HasValue)
				{
					string l_paymentmaxcardamount = this.GetSettingFromDatabase("PaymentMaxCardAmount", null);
					// Defaults to 20 when empty.
					if (l_paymentmaxcardamount != string.Empty)
					{
						m_paymentMaxcardamount = System.Convert.ToInt32(l_paymentmaxcardamount);
					}
					else
					{
						m_paymentMaxcardamount = 20;
					}
				}
				return m_paymentMaxcardamount.Value;
			}
		}

		public int PaymentErrorTimeout
		{
			get
			{
				if (!m_paymentErrorTimeout.HasValue)
				{
					string l_paymentErrorTimeout = this.GetSettingFromDatabase("PaymentErrorTimeout", null);
					// Null or empty gives 5000.
					if (l_paymentErrorTimeout == null || l_paymentErrorTimeout == "")
					{
						m_paymentErrorTimeout = 5000;
					}
					else
					{
						m_paymentErrorTimeout = System.Convert.ToInt32(l_paymentErrorTimeout);
					}
				}
				return m_paymentErrorTimeout.Value;
			}
		}

		public int PaymentSuccessTimeout
		{
			get
			{
				if (!m_paymentSuccessTimeout.HasValue)
				{
					string l_paymentSuccessTimeout = this.GetSettingFromDatabase("PaymentSuccessTimeout", null);
					// Null or empty gives 2000.
					if (l_paymentSuccessTimeout == null || l_paymentSuccessTimeout == "")
					{
						m_paymentSuccessTimeout = 2000;
					}
					else
					{
						m_paymentSuccessTimeout = System.Convert.ToInt32(l_paymentSuccessTimeout);
					}
				}
				return m_paymentSuccessTimeout.Value;
			}
		}

		public string PaymentTerminalIP
		{
			get
			{
				if (m_paymentTerminalIP == null)
				{
					string l_paymentTerminalIP = this.GetSettingFromDatabase("PaymentTerminalIP", null);
					// Null or empty falls back to the loopback address; the setter overrides it,
					// and assigning null makes the next read load the setting again.
					if (l_paymentTerminalIP == null || l_paymentTerminalIP == "")
					{
						m_paymentTerminalIP = "127.0.0.1";
					}
					else
					{
						m_paymentTerminalIP = l_paymentTerminalIP;
					}
				}
				return m_paymentTerminalIP;
			}
			set
			{
				m_paymentTerminalIP = value;
			}
		}

		public int PaymentTerminalPort
		{
			get
			{
				if (!m_paymentTerminalPort.HasValue)
				{
					string l_paymentTerminalPort = this.GetSettingFromDatabase("PaymentTerminalPort", null);
					// Null or empty gives 0.
					if (l_paymentTerminalPort == null || l_paymentTerminalPort == "")
					{
						m_paymentTerminalPort = 0;
					}
					else
					{
						m_paymentTerminalPort = System.Convert.ToInt32(l_paymentTerminalPort);
					}
				}
				return m_paymentTerminalPort.Value;
			}
		}

		public string PaymentPepperCompany
		{
			get
			{
				if (m_paymentPepperCompany == null)
				{
					string l_paymentPepperCompany = this.GetSettingFromDatabase("PaymentPepperCompany", null);
					// Null or empty falls back to "company".
					if (l_paymentPepperCompany == null || l_paymentPepperCompany == "")
					{
						m_paymentPepperCompany = "company";
					}
					else
					{
						m_paymentPepperCompany = l_paymentPepperCompany;
					}
				}
				return m_paymentPepperCompany;
			}
		}
		public string PaymentPepperShop
		{
			get
			{
				if (m_paymentPepperShop == null)
				{
					string l_paymentPepperShop = this.GetSettingFromDatabase("PaymentPepperShop", null);
					// Null or empty falls back to "shop".
					if (l_paymentPepperShop == null || l_paymentPepperShop == "")
					{
						m_paymentPepperShop = "shop";
					}
					else
					{
						m_paymentPepperShop = l_paymentPepperShop;
					}
				}
				return m_paymentPepperShop;
			}
		}
		public ushort PaymentPepperLanguage
		{
			get
			{
				if (!m_paymentPepperLanguage.HasValue)
				{
					string l_paymentPepperLanguage = this.GetSettingFromDatabase("PaymentPepperLanguage", null);
					if (l_paymentPepperLanguage == null || l_paymentPepperLanguage == "")
					{
						m_paymentPepperLanguage = (ushort)0;
					}
					else
					{
						// Convert.ToUInt16 accepts 0 to 65535; a negative or larger number throws
						// OverflowException.
						m_paymentPepperLanguage = System.Convert.ToUInt16(l_paymentPepperLanguage);
					}
				}
				return (ushort)m_paymentPepperLanguage;
			}
		}

		public string PaymentPepperRecieptFormat
		{
			get
			{
				if (m_paymentPepperRecieptFormat == null)
				{
					// Kept as text; null or empty falls back to "25".
					string l_paymentPepperRecieptFormat = this.GetSettingFromDatabase("PaymentPepperRecieptFormat", null);
					if (l_paymentPepperRecieptFormat == null || l_paymentPepperRecieptFormat == "")
					{
						m_paymentPepperRecieptFormat = "25";
					}
					else
					{
						m_paymentPepperRecieptFormat = l_paymentPepperRecieptFormat;
					}
				}
				return m_paymentPepperRecieptFormat;
			}
		}
    }
}
