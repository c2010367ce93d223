/*
 * Describes one line of a day-close report: a type or point-of-sale number, a time span, an
 * invoice number range and count, and a payment amount, optionally with a user and a payment
 * category. Which optional fields are filled depends on global day-close display settings read at
 * construction time. One constructor reads a full summary row; the other builds a single-entry
 * line stamped with the current time.
 */
using System;
using System.Data;

namespace privitix.classes.entity
{
    public class DayCloseData
    {
        /// <summary>
        /// Type defaults to 1, and UserName and PaymentCategory default to empty strings, so fields
        /// a constructor skips never stay null.
        /// </summary>
        private int _type = 1;

        public int Type
        {
            get { return _type; }
            set{ _type = value; }
        }
        [Newtonsoft.Json.JsonProperty("pos")]
        public int POS { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public long FirstInvoiceNumber { get; set; }
        public long LastInvoiceNumber { get; set; }
        public int InvoiceCount { get; set; }
        public decimal PaymentAmount { get; set; }
        private string _userName = "";

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        private string _paymentCategory = "";

        public string PaymentCategory
        {
            get { return _paymentCategory; }
            set { _paymentCategory = value; }
        }
        /// <summary>
        /// The year is shown only for dates outside the current calendar year; dates in the current
        /// year show day, month and time alone.
        /// </summary>
        public string StartToString
        {
            get
            {
                if(Start.Year == DateTime.Today.Year)
                {
                    return Start.ToString("dd.MM HH:mm");
                }
                return Start.ToString("dd.MM.yyyy HH:mm");
            }
        }
        public string EndToString
        {
            get
            {
                if (End.Year == DateTime.Today.Year)
                {
                    return End.ToString("dd.MM HH:mm");
                }
                return End.ToString("dd.MM.yyyy HH:mm");
            }
        }

        public DayCloseData()
        {
        }

        public DayCloseData(DataRow Data, bool IsUserData)
        {
            if (GlobalVars.Setting.ShowPosOnDayClose){
                // POS is read from the Type column, the same value that is later stored in Type.
                POS = Convert.ToInt32(Data["Type"]);
            }
            
            // When IsUserData is true, UserName keeps its empty default even if the setting is on.
            if (GlobalVars.Setting.ShowUserOnDayClose && !IsUserData)
            {
                UserName = Data["User"].ToString();
            }
            
            if(GlobalVars.Setting.ShowPaymentCategoryOnDayClose)
            {
                PaymentCategory = Data["PaymentCategoryDesc"].ToString();
            }
            Type = Convert.ToInt32(Data["Type"]);
            Start = Convert.ToDateTime(Data["Start"]);
            End = Convert.ToDateTime(Data["End"]);
            FirstInvoiceNumber = Convert.ToInt64(Data["FirstNr"]);
            LastInvoiceNumber = Convert.ToInt64(Data["LastNr"]);
            InvoiceCount = Convert.ToInt32(Data["Pieces"]);
            PaymentAmount = Convert.ToDecimal(Data["PaymentAmount"]);
        }

        public DayCloseData(DataRow Data, bool IsUserData, string User)
        {
            if (GlobalVars.Setting.ShowPosOnDayClose)
            {
                POS = Convert.ToInt32(Data["Type"]);
            }

            if (GlobalVars.Setting.ShowUserOnDayClose && !IsUserData)
            {
                UserName = User;
            }

            if (GlobalVars.Setting.ShowPaymentCategoryOnDayClose)
            {
                PaymentCategory = Data["PaymentCategoryDesc"].ToString();
            }
            Type = Convert.ToInt32(Data["Type"]);
            // This row has no start, end or invoice range, so both times are now, both numbers are
            // 0 and the count is fixed at 1.
            Start = DateTime.Now;
            End = DateTime.Now;
            FirstInvoiceNumber = 0;
            LastInvoiceNumber = 0;
            InvoiceCount = 1;
            PaymentAmount = Convert.ToDecimal(Data["PaymentAmount"]);
        }
    }
}
