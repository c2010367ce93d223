/*
 * Every lookup setter (identity number, personal number, contact code or ID) runs a
 * DataTable.Select on the shared Employee table, keeps the matching rows and resets the cached
 * balance. The read-only accessors then use the first matching row. GetCurrentCardAmount builds a
 * balance in three steps: stored amounts, an optional online balance, then later payments.
 * SupportedToDay adds up today's subsidy from the local database and, with Transfer on, from the
 * central one. A lookup must run before either calculation, and CurrentCredit changes only when
 * GetCurrentCardAmount runs.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Newtonsoft.Json;
using privitix.classes.entity;

namespace privitix.classes
{
	/// <summary>
	/// Looks up one employee row in the in-memory Employee table by identity, personal number,
	/// contact code or ID and computes card balance and today's subsidy.
	/// </summary>
	public class Employee
	{
		private string			m_idnr					= string.Empty;
		private string			m_personalnr			= string.Empty;
		/// <summary>
		/// Rows from the last lookup. Before any lookup and after Clear this is null; it is an
		/// empty array when nothing matched. Exists treats both cases as "not found".
		/// </summary>
		private DataRow[]		m_dremployee			= null;
		/// <summary>
		/// The sync point for payments. The reset value 2000-01-01 counts every later invoice as a
		/// payment.
		/// </summary>
		private DateTime		m_lastamountsynch		= new DateTime(2000, 1, 1);
		private decimal			m_currentamount			= 0;
		/// <summary>
		/// Holds -1 when nothing matched. It is joined directly into the SQL strings of
		/// GetCurrentCardAmount.
		/// </summary>
		private int				m_employeeid			= -1;

        /// <summary>
        /// Doubles single quotes so the value stays inside the quoted literal of a DataTable.Select
        /// filter, so O'Neil becomes O''Neil.
        /// </summary>
        private static string FilterValue(string value)
        {
            // A null value returns null. The string concatenation in the setters then turns it
            // into an empty literal, as in IdentityNr=''.
            return value == null ? null : value.Replace("'", "''");
        }

        public bool Exists
        {
            get
            {
                if (m_dremployee == null || m_dremployee.Length == 0)
                {
                    return false;
                }
                return true;
            }
        }

        public DataRow EmployeeData
        {
            get
            {
                // Only the first match is used. Any further rows with the same key are ignored by
                // every accessor.
                if (m_dremployee != null && m_dremployee.Length > 0)
                {
                    return m_dremployee[0];
                }
                return null;
            }
        }

		public string IdentityNr
		{
			get { return m_idnr; }
			// Every lookup setter first resets the cached balance and sync time, so CurrentCredit
			// reads 0 until GetCurrentCardAmount runs again.
			set 
            { 
                m_lastamountsynch = new DateTime(2000, 1, 1);
                m_currentamount = 0;

                m_idnr = value;
				m_dremployee = GlobalVars.DataBase.Data.Tables["Employee"].Select("IdentityNr='" + FilterValue(m_idnr) + "'");

                // With no match, all three keys are cleared, so no stale value from an earlier
                // lookup remains. With a match, the ID and the personal number are copied from the
                // row, while the identity number keeps the value that was assigned.
                if (!Exists)
                {
                    m_idnr = "";
                    m_personalnr = "";
                    m_employeeid = -1;
                }
                else
                {
                    m_employeeid = Convert.ToInt32(m_dremployee[0]["ID_Person"]);
                    m_personalnr = m_dremployee[0]["PersonalNr"].ToString();
                }

            }
		}

		public string PersonalNr
		{
			get { return m_personalnr; }
			set 
            { 
                m_lastamountsynch = new DateTime(2000, 1, 1);
                m_currentamount = 0;

                m_personalnr = value;
				m_dremployee = GlobalVars.DataBase.Data.Tables["Employee"].Select("PersonalNr='" + FilterValue(m_personalnr) + "'");

                if (!Exists)
                {
                    m_idnr = "";
                    m_personalnr = "";
                    m_employeeid = -1;
                }
                else
                {
                    m_employeeid = Convert.ToInt32(m_dremployee[0]["ID_Person"]);
                    m_idnr = m_dremployee[0]["IdentityNr"].ToString();
                }

            }
		}

        /// <summary>
        /// Newtonsoft.Json serializes this property under the name "code". The setter does not
        /// store the value itself, and the getter reads it back from the matched row.
        /// </summary>
        [JsonProperty("code")]
        public string ContactCode
        {
            get 
            {
                // Gives null when there is no employee, so reading the code back after a failed
                // set returns null rather than the value that was assigned.
                if (Exists)
                {
                    return EmployeeData["ContactCode"].ToString();
                }
                return null;
            }
            set 
            {
                m_lastamountsynch = new DateTime(2000, 1, 1);
                m_currentamount = 0;

                m_dremployee = GlobalVars.DataBase.Data.Tables["Employee"].Select("ContactCode='" + FilterValue(value) + "'");                

                if (!Exists)
                {
                    m_idnr = "";                    
                    m_employeeid = -1;
                }
                else
                {
                    m_idnr = m_dremployee[0]["IdentityNr"].ToString();
                    m_employeeid = Convert.ToInt32(m_dremployee[0]["ID_Person"]);
                    m_personalnr = m_dremployee[0]["PersonalNr"].ToString();
                }

            }
        }

        public string Email
        {
            get
            {
                if (Exists)
                {
                    return EmployeeData["Email"].ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// The ID_Person from Employee.
        /// </summary>
        public int? ID_Person
        {
            get
            {
                if (Exists)
                {
                    return Convert.ToInt32(EmployeeData["ID_Person"]);
                }
                return null;
            }
            set
            {
                m_lastamountsynch = new DateTime(2000, 1, 1);
                m_currentamount = 0;

                if (value == null)
                {
                    // A null ID selects ID_Person -1 and so yields an empty result, which takes
                    // the not-found path.
                    m_dremployee = GlobalVars.DataBase.Data.Tables["Employee"].Select("ID_Person=-1");
                }
                else
                {
                    // The value is an int and is added without quotes, so this filter is numeric.
                    // For example, 42 gives ID_Person=42.
                    m_dremployee = GlobalVars.DataBase.Data.Tables["Employee"].Select("ID_Person="+value);
                }
                

                if (!Exists)
                {
                    m_idnr = "";
                    m_employeeid = -1;
                }
                else
                {
                    m_employeeid = Convert.ToInt32(m_dremployee[0]["ID_Person"]);
                    m_idnr = m_dremployee[0]["IdentityNr"].ToString();
                    m_personalnr = m_dremployee[0]["PersonalNr"].ToString();
                }

            }
        }

        public int? ID_EmployeeGroup 
        {
            get
            {
                if (Exists)
                {
                    return Convert.ToInt32(EmployeeData["ID_EmployeeGroup"]);
                }
                return null;
            }
        }

        

		/// <summary>
		/// Clears only the identity number and the rows, after which Exists is false. PersonalNr,
		/// the ID used in SQL and the cached balance keep their values.
		/// </summary>
		public void Clear()
		{
			m_idnr = "";
			m_dremployee = null;
		}

		// Summe der Rechnungssummen (negativ) bzw. Einzahlungen auf das Konto nach dem letzten Abgleich
		public decimal GetCurrentCardAmount()
		{
			if (Exists)
			{
				// The balance and sync point are reset on every call, so each result is built from
				// scratch.
				m_currentamount = 0;
				m_lastamountsynch = new DateTime(2000, 1, 1);
				string sSQL;
				sSQL = "SELECT amount,cDate FROM tContactCurrentAmount WHERE ID_Contact=" + m_employeeid;
				OleDbCommand oCommand = new OleDbCommand (sSQL, GlobalVars.DataBase.Connection);
                OleDbDataReader oReader = oCommand.ExecuteReader();

				// Each stored row adds its amount, and the sync point becomes that row's cDate
				// plus one minute. The last row read therefore decides the date. For example, rows
				// of 20 at 10:00 and 30 at 11:00 give 50 with sync point 11:01. Rows with a null
				// amount are skipped, date included.
				while (oReader.Read())
				{
					if (Convert.IsDBNull(oReader["amount"])==false)
					{
						m_currentamount += Convert.ToDecimal(oReader["amount"]);
						m_lastamountsynch = Convert.ToDateTime(oReader["cDate"]).AddMinutes(1);						
					}
				}
				oReader.Close();

                
				try
				{
                    CustomerBalance customerBalance = null;
                    // An online balance replaces the local sum and sync point instead of adding to
                    // them. A null result keeps the local values.
                    if (GlobalVars.Setting.DBAmountOnline)
                    {
                        customerBalance = GlobalVars.WebTransfer.GetCustomerBalance(m_employeeid);
                        if (customerBalance != null)
                        {
                            m_currentamount = customerBalance.Balance;
                            m_lastamountsynch = customerBalance.LastTransaction;
                        }
                    }

					// Adds the negated payments of the decreasing categories made after the sync
					// point. For example, a stored 50 and a payment of 12 afterwards give 38.
					sSQL = "SELECT Sum(-[amount]) AS sAmo FROM tInvoiceContact INNER JOIN tInvoiceContactPayments ON tInvoiceContact.ID_InvoiceContact = tInvoiceContactPayments.ID_InvoiceContact";
					// DBPayment_AmountDecrease is inserted into IN (...) as it stands, so it must
					// be a comma-separated list of category IDs. InvoiceDate must be strictly
					// later than the sync point.
					sSQL = sSQL + " WHERE tInvoiceContact.ID_Person=" + m_employeeid + " AND tInvoiceContact.InvoiceDate>" + Utils.SQLDate(m_lastamountsynch) + " AND tInvoiceContactPayments.ID_ContactPaymentCategory  IN (" + GlobalVars.Setting.DBPayment_AmountDecrease + ")";
                    oCommand = new OleDbCommand(sSQL, GlobalVars.DataBase.Connection);
                    oReader = oCommand.ExecuteReader();

					while (oReader.Read())
					{
						if (Convert.IsDBNull(oReader["sAmo"])==false)
						{
							m_currentamount	+= Convert.ToDecimal(oReader["sAmo"]);						
						}
					}

					oReader.Close();
				}
				catch (Exception er)
				{
					Log.LogError(er,"CurrentCardAmount local Current Amount ");
					// On failure the partly built amount is returned as it stands.
					return m_currentamount;
				}
			}
			else
			{
				// With no employee the balance is 0 and the sync point is left as it was.
				m_currentamount = 0;
			}
			return m_currentamount;
		}

		
		/// <summary>
		/// Holds the value of the last GetCurrentCardAmount call or 0 after a new lookup. It does
		/// not query by itself.
		/// </summary>
		public decimal CurrentCredit
		{
			get {return m_currentamount;}
		}

		/// <summary>
		/// Returns today's net subsidy (amount minus tax), or 0 when there is no employee or
		/// MaxAmount is 0.
		/// </summary>
		public decimal SupportedToDay()
		{
			object o = null;
			decimal dRet = 0;

			// A MaxAmount of 0 means there is no subsidy, so no query runs and 0 is returned.
			if (Exists==true && Convert.ToDecimal(m_dremployee[0]["MaxAmount"])!=0)
			{
				string sSQL = "" +
					"SELECT Sum([amount]-[amounttax]) AS AMO " +
					"FROM tContactSupport WHERE tContactSupport.ID_Contact=? " +
					"AND tContactSupport.SupportDate=?;";

				if (GlobalVars.Setting.Transfer == true)
				{
					// With Transfer on, only local invoices without an ID_Online are counted here;
					// the server query below adds the ones already transferred.
					sSQL = "" +
						"SELECT Sum([amount]-[amounttax]) AS AMO " +
						"FROM tContactSupport INNER JOIN tInvoiceContact " +
						"ON tContactSupport.ID_Invoice=tInvoiceContact.ID_Invoice " +
						"WHERE tContactSupport.ID_Contact=? " +
						"AND tContactSupport.SupportDate=? " +
						"AND tInvoiceContact.ID_Online IS NULL;";
				}
	
				OleDbCommand oCommand = new OleDbCommand(sSQL, GlobalVars.DataBase.Connection);
				// OleDb binds "?" parameters by position, so the order of these Add calls must
				// match the order of the placeholders.
				oCommand.Parameters.Add("IDPerson", OleDbType.Integer);
				oCommand.Parameters.Add("SupportDate", OleDbType.Date);
				
				
				// The values are assigned by name after both parameters exist. Binding still
				// follows the order in which they were added.
				oCommand.Parameters["IDPerson"].Value		= Convert.ToInt32(m_dremployee[0]["ID_Person"]);
				oCommand.Parameters["SupportDate"].Value	= DateTime.Today;

				try
				{
					o = oCommand.ExecuteScalar();

					// A Sum over no matching rows gives DBNull, which adds nothing to dRet.
					if (Convert.IsDBNull(o)==false)
					{
						dRet += Convert.ToDecimal(o);
					}					
				}
				catch (Exception er)
				{
					// A failed local query is logged and adds 0. The central query below still
					// runs, so the result can be partial.
					Log.LogError(er,"Employee.SupportedToday");
				}
				finally
				{
					oCommand.Dispose();					
				}

				
				//Supporteinkäufe vom Server
				if (GlobalVars.Setting.Transfer == true)
				{
					// The same query without the ID_Online filter, sent to the central database.
					// For example, 4.50 in local untransferred subsidies plus 3.20 from the server
					// gives 7.70.
					sSQL = "" +
						"SELECT Sum([amount]-[amounttax]) AS AMO " +
						"FROM tContactSupport WHERE tContactSupport.ID_Contact=? " +
						"AND tContactSupport.SupportDate=?;";

					oCommand = new OleDbCommand(sSQL, GlobalVars.DataBase.CentralDBConnection);
					oCommand.Parameters.Add("IDPerson", OleDbType.Integer);
					oCommand.Parameters.Add("SupportDate", OleDbType.Date);				
				
					oCommand.Parameters["IDPerson"].Value		= Convert.ToInt32(m_dremployee[0]["ID_Person"]);
					oCommand.Parameters["SupportDate"].Value	= DateTime.Today;

                    try
                    {
                        o = oCommand.ExecuteScalar();

                        if (Convert.IsDBNull(o) == false)
                        {
                            dRet += Convert.ToDecimal(o);
                        }
                    }
                    catch (Exception er)
                    {
                        Log.LogError(er, "Employee.SupportedToday");
                    }
                    finally
                    {
                        oCommand.Dispose();
                    }
				}


				// Both parts are added into dRet, so each query's failure only drops its own
				// share.
				return dRet;
			}

			return 0;
		
		}

		
	}
}
