/*
 * Records one search for an item, made by category or by search field, with its timing and click
 * count; a new record starts at the current time with one click.
 */
using System;

namespace privitix.classes
{
    public class SearchItemLog
    {
        public string ItemName { get; set; }
        public SearchItemLog.Type SearchType { get; set; }
        public DateTime StartTime { get; set; } = DateTime.Now;
        public DateTime LastSearchTime { get; set; } = DateTime.Now;
        public DateTime? ClickTime { get; set; } = DateTime.Now;
        public int ClickCounts { get; set; } = 1;

        public enum Type
        {
            Category,
            SearchField
        }
    }
}
