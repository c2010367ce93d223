/*
 * Models table reservations from booking data and answers per-table questions about the current
 * business day. TableBookings loads in the background. The task builds a new list, swaps it into
 * TableBookingList under bookingLock, clears the cached today list and then starts another task
 * for the booking items. BookingsToday rebuilds that cache lazily under the same lock using
 * TableBooking.IsToday, and the per-table methods filter, count and sort the cached list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace privitix.classes.entity
{
    #region TableBooking
    public class TableBooking
    {
        public int Id { get; set; }
        public int TableId { get; set; }
        public int? CustomerId { get; set; } = null;
        public string CustomerName { get; set; }
        public string CustomerPhone { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Pax { get; set; }
        public int Children { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Only the time of day is shown, so a booking ending after midnight shows just its end
        /// hour.
        /// </summary>
        public string StartDateToString { get { return StartDate . ToString ( "HH:mm" ); } }
        public string EndDateToString { get { return EndDate . ToString ( "HH:mm" ); } }
        /// <summary>
        /// The name comes first, then optional lines "T:phone" and "N:note" joined with CRLF; an
        /// empty phone or note adds no line.
        /// </summary>
        public string FullText
        {
            get
            {
                string sRet = CustomerName;

                if ( !String . IsNullOrEmpty ( CustomerPhone ) )
                {
                    sRet += $"\r\nT:{CustomerPhone}";
                }
                if ( !String . IsNullOrEmpty ( Note ) )
                {
                    sRet += $"\r\nN:{Note}";
                }


                return sRet;
            }
        }
        public string DurationText
        {
            get
            {
                // TotalHours is truncated to whole hours, so 1h30 shows as "1h 30m".
                string sRet = Math . Floor ( Duration . TotalHours ) . ToString ( "0" ) + "h";
                if ( Duration . Minutes > 0 )
                {
                    sRet += " " + Duration . Minutes . ToString ( "0" ) + "m";
                }
                return sRet;
            }
        }
        /// <summary>
        /// Pax 4 and 2 children show as "4(2)".
        /// </summary>
        public string PaxText
        {
            get
            {
                if ( Children == 0 )
                {
                    return Pax . ToString ( );
                }
                else
                {
                    return Pax . ToString ( ) + "(" + Children . ToString ( ) + ")";
                }
            }
        }
        public TimeSpan Duration { get { return EndDate - StartDate; } }
        /// <summary>
        /// Overlap test against a business day running from midnight plus DayCloseDelay minutes
        /// until the same time tomorrow, with both ends inclusive. With 240 the day runs from 04:00
        /// to 04:00: a booking from 23:00 to 01:00 tonight counts, one from 02:00 to 03:00 this
        /// morning does not.
        /// </summary>
        public bool IsToday
        {
            get
            {
                return ( this . StartDate <= DateTime . Today . AddDays ( 1 ) . AddMinutes ( GlobalVars . Setting . DayCloseDelay ) &&
                    this . EndDate >= DateTime . Today . AddMinutes ( GlobalVars . Setting . DayCloseDelay ) );
            }
        }
        public TableBooking(DataRow TableBookingData)
        {
            Id = Convert.ToInt32 ( TableBookingData [ "ID_TableBooking" ] );
            TableId = Convert . ToInt32 ( TableBookingData [ "ID_Table" ] );
            // A DBNull customer id gives a booking without a customer record, and the text columns
            // become empty strings through ToString.
            if ( !Convert . IsDBNull ( TableBookingData [ "ID_Customer" ] ) )
            {
                CustomerId = Convert . ToInt32 ( TableBookingData [ "ID_Customer" ] );
            }
            else
            {
                CustomerId = null;
            }
            CustomerName = TableBookingData [ "CustomerName" ] . ToString ( );
            CustomerPhone = TableBookingData [ "CustomerPhone" ] . ToString ( );
            StartDate = Convert . ToDateTime ( TableBookingData [ "StartDate" ] );
            EndDate = Convert . ToDateTime ( TableBookingData [ "EndDate" ] );
            Pax = Convert . ToInt32 ( TableBookingData [ "CustomerPax" ] );
            Note = TableBookingData [ "BookingNote" ] . ToString ( );
            Children = Convert . ToInt32 ( TableBookingData [ "ChildPax" ] );
        }
    }
    #endregion

    public class TableBookings
    {
        public List<TableBooking> TableBookingList { get; } = new List<TableBooking> ( );
        public DateTime LastRefresh {get;set;} = DateTime.MinValue;
        /// <summary>
        /// Cached result of BookingsToday; null means it has to be rebuilt from TableBookingList.
        /// </summary>
        private List<TableBooking> tableBookingsTodayList = null;
        private readonly object bookingLock = new object ( );
        public TableBookings()
        {
            // Refresh only starts a task, so right after construction TableBookingList can still
            // be empty.
            Refresh ( );
        }
        public List<TableBooking> BookingsToday()
        {
            lock ( bookingLock )
            {
                // Refresh never changes a list it has handed out; it only drops the reference, so
                // callers can enumerate the result outside the lock. The cache is rebuilt only
                // after a Refresh, not when the date changes.
                if ( tableBookingsTodayList == null )
                {
                    tableBookingsTodayList = this . TableBookingList . Where ( q => q . IsToday ) . ToList ( );
                }
                return tableBookingsTodayList;
            }
        }
        public void Refresh()
        {
            // Only exceptions raised while creating or starting the task reach the handler below;
            // failures inside the task stay with the task.
            try
            {
                // The load runs on a separate task while the UI thread may still be reading
                // TableBookingList, so the list is swapped under a lock.
                Task tAux = new Task ( ( ) =>
                {
                    DataSet DTS = GlobalVars . WebTransfer . GetBookingData ( );
                    List<TableBooking> lstAux = null;
                    // A null data set keeps the previous bookings, but the cached today list is
                    // still cleared.
                    if ( DTS != null )
                    {
                        lstAux = new List<TableBooking> ( );
                        foreach ( DataRow DR in DTS . Tables [ 0 ] . Rows )
                        {
                            lstAux . Add ( new TableBooking ( DR ) );
                        }
                    }
                    lock ( bookingLock )
                    {
                        if ( lstAux != null )
                        {
                            this . TableBookingList . Clear ( );
                            this . TableBookingList . AddRange ( lstAux );
                        }
                        tableBookingsTodayList = null;
                    }

                    // Booking items load in a further task that is not added to TaskList.
                    // LastRefresh is set once that load returns, even when no bookings were read.
                    Task . Run ( ( ) =>
                    {
                        GlobalVars . WebTransfer . GetBookingItems ( );
                        LastRefresh = DateTime . Now;
                    } );
                } );
                GlobalVars . TaskList . Add ( tAux );
                tAux . Start ( );
            }
            catch ( Exception ex )
            {
                Log . LogError ( ex , "TableBooking.Refresh" , true );
            }

        }
        public int TableBookingsToday(int TableId)
        {
            return this . BookingsToday ( ) . Count ( q => q . TableId == TableId );

        }
        /// <summary>
        /// Counts only bookings whose end has not passed yet.
        /// </summary>
        public int CurrentTableBookingsToday(int TableId)
        {
            return this . BookingsToday ( ) . Count ( q => q . TableId == TableId && q.IsToday && q.EndDate >= DateTime.Now);

        }
        /// <summary>
        /// Returns one table's bookings for today ordered by start time; CurrentBookingsToday adds
        /// the same end-time filter as above.
        /// </summary>
        public List<TableBooking> BookingsToday(int TableId)
        {
            return this . BookingsToday ( ) . Where ( q => q . TableId == TableId && q . IsToday ) . OrderBy ( q => q . StartDate ) . ToList ( );

        }
        public List<TableBooking> CurrentBookingsToday(int TableId)
        {
            return this . BookingsToday ( ) . Where ( q => q . TableId == TableId && q . IsToday && q.EndDate >= DateTime.Now ) . OrderBy ( q => q . StartDate ) . ToList ( );
        }
    }
}
