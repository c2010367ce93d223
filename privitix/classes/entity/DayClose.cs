/*
 * Models one day close: its id, date, tip, a user-data flag and its list of day-close data
 * entries.
 */
using privitix.classes.mobile;
using vallania.classes.cloudbed;
using System;
using System.Collections.Generic;


namespace privitix.classes.entity
{
    /// <summary>
    /// Day close model
    /// </summary>
    public class DayClose
    {
        public int Id { get; set; }

        public DateTime Date { get; set; }

        public decimal Tip { get; set; }

        public bool IsUserData { get; set; }

        /// <summary>
        /// Starts as an empty list, so entries can be added without a null check.
        /// </summary>
        public List<DayCloseData> DayCloseDataList { get; set; } = new List<DayCloseData>();

        public DayClose()
        {
            // Defaults to the local current time when the object is created.
            Date = System.DateTime.Now;
        }
    }
}
