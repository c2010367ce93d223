/*
 * Holds a recurring sale time window read from a database row and tells whether the current clock
 * time lies inside it. The row constructor converts each column and maps a DBNull end date to
 * null. When the end time does not lie after the start time, it moves the end one day forward.
 * IsValid relies on that shift, using only StartTime and EndTime, to spot windows that run past
 * midnight.
 */
using System;
using System.Data;
using System.Windows;

namespace privitix.classes.entity
{
    public class SaleSchedule
    {
        public int FrequencyTypeId { get; set; } = 0;
        public int FrequencyInterval { get; set; } = 0;
        public int FrequencyRelativeInterval { get; set; } = 0;
        public DateTime StartDate { get; set; } = DateTime.MinValue;
        public DateTime? EndDate { get; set; } = null;
        public DateTime StartTime { get; set; } = DateTime.MinValue;
        public DateTime EndTime { get; set; } = DateTime.MinValue;
        public SaleSchedule()
        { }
        public SaleSchedule ( DataRow drSaleSchedule )
        {
            FrequencyTypeId = Convert . ToInt32 ( drSaleSchedule [ "ID_FrequencyType" ] );
            FrequencyInterval = Convert . ToInt32 ( drSaleSchedule [ "FrequencyInterval" ] );
            FrequencyRelativeInterval = Convert . ToInt32 ( drSaleSchedule [ "FrequencyRelativeInterval" ] );
            StartDate = Convert . ToDateTime ( drSaleSchedule [ "StartDate" ] );
            EndDate = drSaleSchedule [ "EndDate" ] == DBNull . Value ? ( DateTime? ) null : Convert . ToDateTime ( drSaleSchedule [ "EndDate" ] );
            StartTime = Convert . ToDateTime ( drSaleSchedule [ "StartTime" ] );
            EndTime = Convert . ToDateTime ( drSaleSchedule [ "EndTime" ] );
            // Example: start 22:00 and end 02:00 become 22:00 today and 02:00 the next day, so
            // IsValid accepts 23:30 and 01:00 but not 03:00. Equal times are shifted too, which
            // makes the window cover the whole day.
            if ( EndTime <= StartTime )
            {
                EndTime = EndTime . AddDays ( 1 );
            }
        }
        public bool IsValid
        {
            get
            {
                // Compares only the clock time; a window whose end lies on a later day than its
                // start runs past midnight.
                TimeSpan now = DateTime . Now . TimeOfDay;
                if ( EndTime . Date > StartTime . Date )
                {
                    return ( now >= StartTime . TimeOfDay || now < EndTime . TimeOfDay );
                }
                return ( now >= StartTime . TimeOfDay && now < EndTime . TimeOfDay );
            }
        }
    }
}
