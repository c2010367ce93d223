/*
 * Works out how much subsidy a contact has left, either as a money amount summed from
 * tContactSupport or as a count of days taken from tMealCollector dates.
 * CalcAvailableSupportAmount fills the three amount fields that the amount properties read.
 * AvailableSupportCount fills the two day counters, which BestCount and MaxCount use as their
 * upper cap. If AvailableSupportCount has not run, those counters are 0 and both methods return 0
 * or less. Every query uses the shared GlobalVars.DataBase.Connection.
 */
using System;
using System.Data;
using System.Data.OleDb;

using privitix.classes;

namespace privitix
{
    public class MonthlySupport
    {
        /// <summary>
        /// Day counters; only AvailableSupportCount and Clear set them.
        /// </summary>
        int m_supportdays;
        int m_consumatedsupportdays;
        /// <summary>
        /// CalcAvailableSupportAmount sets all three; AvailableSupportCount also overwrites
        /// m_maxamount.
        /// </summary>
        decimal m_availableamount;
        decimal m_supported;
        decimal m_maxamount;

        public MonthlySupport()
        {
        }

        /// <summary>
        /// Chooses a time window and sums amount minus amounttax inside it. A group without monthly
        /// support counts only today's rows. Monthly support without persistence counts from the
        /// first of this month. Persistent credit counts from the contact's group start date, but
        /// never earlier than FirstMonthSupport, and multiplies MaxAmount by the number of months
        /// covered.
        /// </summary>
        public decimal CalcAvailableSupportAmount(int idEmployee, int idEmployeeGroup, decimal MaxAmount)
        {
            OleDbCommand cm = new OleDbCommand();
            object obj = null;
            DateTime dtFirstMonth = GlobalVars.Setting.FirstMonthSupport;

            if (bGetsMonthSupport(idEmployeeGroup) == false)
            {
                cm = new OleDbCommand("SELECT Sum(([amount]-[amounttax])) AS AMO FROM tContactSupport WHERE (((tContactSupport.ID_Contact)=?) AND ((tContactSupport.SupportDate)=?));", GlobalVars.DataBase.Connection);
                cm.Parameters.Add("IDC", OleDbType.Integer);
                cm.Parameters.Add("cDate", OleDbType.Date);
                cm.Parameters["IDC"].Value = idEmployee;
                cm.Parameters["cDate"].Value = DateTime.Today;
            }
            else if (GlobalVars.Setting.MonthCreditPersists == false)
            {
                cm = new OleDbCommand("SELECT Sum(([amount]-[amounttax])) AS AMO FROM tContactSupport WHERE (((tContactSupport.ID_Contact)=?) AND ((tContactSupport.SupportDate)>=?));", GlobalVars.DataBase.Connection);
                cm.Parameters.Add("IDC", OleDbType.Integer);
                cm.Parameters.Add("cDate", OleDbType.Date);
                cm.Parameters["IDC"].Value = idEmployee;
                // Subtracting Day-1 days gives the first of the month; for example, on the 17th it
                // goes back 16 days to the 1st.
                cm.Parameters["cDate"].Value = DateTime.Today.AddDays(-DateTime.Today.Day + 1);
            }
            else if (GlobalVars.Setting.MonthCreditPersists == true)
            {
                cm = new OleDbCommand("SELECT cDate FROM tContactEmployeeGroup WHERE ID_Contact=?", GlobalVars.DataBase.Connection);
                cm.Parameters.Add("IDC", OleDbType.Integer);
                cm.Parameters["IDC"].Value = idEmployee;
                try
                {
                    // When no row exists, ExecuteScalar returns null, which converts to
                    // DateTime.MinValue; the clamp below then raises it to FirstMonthSupport. A
                    // DBNull value throws instead, so the catch shows a message and the initial
                    // FirstMonthSupport value stays.
                    dtFirstMonth = Convert.ToDateTime(cm.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, "Fehler in Anwendung");
                }

                if (dtFirstMonth < GlobalVars.Setting.FirstMonthSupport)
                {
                    dtFirstMonth = GlobalVars.Setting.FirstMonthSupport;
                }
                // The +1 counts the current month. A start in March with today in May gives
                // MonthDiff 2, so 3 months; at 50 per month that is a cap of 150.
                MaxAmount = (MonthDiff(dtFirstMonth, DateTime.Today) + 1) * MaxAmount;

                cm = new OleDbCommand("SELECT Sum(([amount]-[amounttax])) AS AMO FROM tContactSupport WHERE (((tContactSupport.ID_Contact)=?) AND ((tContactSupport.SupportDate)>=?));", GlobalVars.DataBase.Connection);
                cm.Parameters.Add("IDC", OleDbType.Integer);
                cm.Parameters.Add("cDate", OleDbType.Date);
                cm.Parameters["IDC"].Value = idEmployee;
                cm.Parameters["cDate"].Value = dtFirstMonth;
            }

            m_maxamount = MaxAmount;
            try
            {
                // A sum over no rows comes back as DBNull and counts as 0 consumed. If the query
                // fails, m_supported keeps the value from the previous call.
                obj = cm.ExecuteScalar();
                if (Convert.IsDBNull(obj) == true)
                {
                    m_supported = 0;
                }
                else
                {
                    m_supported = Convert.ToDecimal(obj);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Fehler in Anwendung");
            }
            finally
            {
                cm.Dispose();
            }

            // Clamped so that overspending shows as 0 available, never a negative amount.
            m_availableamount = Math.Max(0, m_maxamount - m_supported);
            return m_availableamount;
        }

        private int MonthDiff(DateTime StartDate, DateTime EndDate)
        {
            // Counts only calendar month boundaries and ignores the day: January 31 to February 1
            // gives 1.
            return (12 * (EndDate.Year - StartDate.Year)) + EndDate.Month - StartDate.Month;
        }

        private bool bGetsMonthSupport(int idEmployeeGroup)
        {
            // Once monthly support is on, a null or empty group list means every group qualifies.
            if (GlobalVars.Setting.MonthSupport == false)
                return false;
            if (GlobalVars.Setting.MonthSupportEmployeeGroups == null || GlobalVars.Setting.MonthSupportEmployeeGroups.Length == 0)
                return true;

            for (int i = 0; i < GlobalVars.Setting.MonthSupportEmployeeGroups.Length; i++)
            {
                if (GlobalVars.Setting.MonthSupportEmployeeGroups[i] == idEmployeeGroup)
                    return true;
            }
            return false;
        }

        public decimal AvailableSupportAmount
        {
            get { return m_availableamount; }
        }

        public decimal ConsumatedSupportAmount
        {
            get { return m_supported; }
        }

        public decimal MaxAmount
        {
            get { return m_maxamount; }
        }

        /// <summary>
        /// Support days are the tMealCollector dates in the current calendar month; this query has
        /// no contact filter. Consumed days are the contact's support amounts, each divided by
        /// maxamo and rounded up, then capped at the support days, so the result is at least 0.
        /// When maxamo is 0, both queries are skipped and the method returns 0.
        /// </summary>
        public int AvailableSupportCount(int ID_Contact, double maxamo, double absamo)
        {
            m_maxamount = Convert.ToDecimal(maxamo);

            int iMonth = DateTime.Today.Month;
            int iYear = DateTime.Today.Year;
            int iDaysInMonth = DateTime.DaysInMonth(iYear, iMonth);

            m_supportdays = 0;
            m_consumatedsupportdays = 0;

            string sqlCount = "SELECT Count(tMealCollector.MealCollectorDate) AS CNTDAYS FROM tMealCollector WHERE (((tMealCollector.MealCollectorDate) Between ? And ?));";
            // -Int(-x) rounds up: an amount of 7.5 with a per-day share of 3 gives -Int(-2.5) = 3
            // days.
            string sqlSum = "SELECT Sum(-Int(-[amount]/?)) AS ConsumatedShots FROM tContactSupport WHERE (((tContactSupport.ID_Contact)=?) AND ((tContactSupport.SupportDate) Between ? And ?));";
            DateTime dtFrom = new DateTime(iYear, iMonth, 1);
            DateTime dtTo = new DateTime(iYear, iMonth, iDaysInMonth);

            if (maxamo != 0)
            {
                OleDbCommand cmCount = new OleDbCommand(sqlCount, GlobalVars.DataBase.Connection);
                cmCount.Parameters.Add("dFrom", OleDbType.Date).Value = dtFrom;
                cmCount.Parameters.Add("dTo", OleDbType.Date).Value = dtTo;
                object obj = cmCount.ExecuteScalar();
                if (Convert.IsDBNull(obj) == false)
                {
                    m_supportdays = Convert.ToInt32(obj);
                }
                OleDbCommand cmSum = new OleDbCommand(sqlSum, GlobalVars.DataBase.Connection);
                cmSum.Parameters.Add("MaxAmo", OleDbType.Double).Value = maxamo;
                cmSum.Parameters.Add("IDC", OleDbType.Integer).Value = ID_Contact;
                cmSum.Parameters.Add("dFrom", OleDbType.Date).Value = dtFrom;
                cmSum.Parameters.Add("dTo", OleDbType.Date).Value = dtTo;
                obj = cmSum.ExecuteScalar();
                if (Convert.IsDBNull(obj) == false)
                {
                    m_consumatedsupportdays = Convert.ToInt32(obj);
                    if (m_consumatedsupportdays > m_supportdays) m_consumatedsupportdays = m_supportdays;
                }
            }
            return (m_supportdays - m_consumatedsupportdays);
        }

        public int SupportDays
        {
            get { return m_supportdays; }
        }

        public int ConsumatedSupportDays
        {
            get { return m_consumatedsupportdays; }
        }

        public int AvailableSupportDays
        {
            get { return (m_supportdays - m_consumatedsupportdays); }
        }

        /// <summary>
        /// Resets only the day counters; the amount fields keep their values.
        /// </summary>
        public void Clear()
        {
            m_supportdays = 0;
            m_consumatedsupportdays = 0;
        }

        /// <summary>
        /// Removes the contact's own share (count times AbsAmount) from the total. It returns the
        /// remaining total if that is below count times MaxAmount, otherwise the full count times
        /// MaxAmount. Example: count 2, total 20, AbsAmount 3, MaxAmount 5 gives 14 remaining and
        /// returns 10; with total 12 it gives 6 remaining and returns 6.
        /// </summary>
        public double CalculateSupportAmount(int SupportCount, double Total, double MaxAmount, double AbsAmount)
        {
            Total = Total - ((double)SupportCount * AbsAmount);
            // A total below the bill's own share leaves no subsidy: the check below gives 0.
            if ((double)SupportCount * MaxAmount > Total && Total >= 0)
            {
                return Total;
            }
            if ((double)SupportCount * AbsAmount > Total)
            {
                return 0;
            }
            return (double)SupportCount * MaxAmount;
        }

        /// <summary>
        /// Number of whole days the total fully covers, capped at the remaining days. Total 20 with
        /// MaxAmount 5 and AbsAmount 3 gives floor(2.5) = 2. When the divisor is 0 the count stays
        /// 0.
        /// </summary>
        public int BestCount(double Total, double MaxAmount, double AbsAmount)
        {
            int i = 0;
            if (MaxAmount + AbsAmount != 0)
                i = Convert.ToInt32(Math.Floor(Total / (MaxAmount + AbsAmount)));

            if (i > (m_supportdays - m_consumatedsupportdays))
            {
                return m_supportdays - m_consumatedsupportdays;
            }
            return i;
        }

        /// <summary>
        /// Same as BestCount but rounds up, so a partly covered day counts: the same numbers give
        /// ceiling(2.5) = 3 before the cap.
        /// </summary>
        public int MaxCount(double Total, double MaxAmount, double AbsAmount)
        {
            int i = 0;
            if (MaxAmount + AbsAmount != 0)
                i = Convert.ToInt32(Math.Ceiling(Total / (MaxAmount + AbsAmount)));

            if (i > (m_supportdays - m_consumatedsupportdays))
            {
                return m_supportdays - m_consumatedsupportdays;
            }
            return i;
        }
    }
}
