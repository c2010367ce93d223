/*
 * Holds the overview data of one table, or of one chair through OnChairInfo, read from a DataRow.
 * It derives colour, elapsed times, lock state and visibility from the row and from GlobalVars
 * settings. Two private flags record whether the table is assigned to the current user or to
 * someone else. The constructor fills them, AssignTable and UnAssignTable update them, and the
 * visibility check reads them. The time strings are computed against DateTime.Now on every read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using privitix.classes;
using System.Linq;
using static privitix.classes.Billing;

namespace privitix.classes.entity
{
    public class OnTableCustomerInfo
    {

        public int Id { get; set; }
        public int AreaId { get; set; }
    	public string Description { get; set; }
        public string AreaDescription { get; set; }
        public string AreaBackColor { get; set; }
        /// <summary>
        /// This default only survives the parameterless constructor. The DataRow constructor always
        /// replaces it with one of the configured colours.
        /// </summary>
        public string BackColor { get; set; } = "#60A917"; //green
        public bool IsCustomer { get; set; }
        public int TotalPieces { get; set; }
        public decimal GrossTotal { get; set; }
        public BookingStatus BookingStatus;
        public DateTime? OpenedAt { get; set; }
        public DateTime? LastOrder { get; set; }
        public String TableOpener { get; set; }
        public List<CartItem> CartItems { get; set; }

        public double? MinutesOpen { get; set; }
        public string OpenTime { get; set; }

        public double? MinutesNoOrder { get; set; }
        public string NoOrderTime { get; set; }

        public int BookingCount { get; set; }
        public int ItemCount { get; set; }

        public string LockedByUser { get; set; }
        public int? LockedByPos { get; set; }
        public DateTime? LockedUntil { get; set; }
        public string AssignedTo { get; set; }

        /// <summary>
        /// A lock counts only while LockedUntil is in the future and it is held by a different POS
        /// number. A lock held by this terminal is never treated as locked.
        /// </summary>
        public bool IsLocked { get
            {
                return LockedUntil != null && LockedUntil > DateTime.Now && LockedByPos != GlobalVars.Setting.POSNR;
            }
        }

        /// <summary>
        /// Openness depends on LastOrder, not OpenedAt, so a table with an opening time but no
        /// order is not open.
        /// </summary>
        public bool IsOpen { get { return LastOrder != null; } }

        /// <summary>
        /// These flags are read from the row only when TableAssign is on. Otherwise they stay false
        /// unless AssignTable sets them.
        /// </summary>
        private bool assignedToMe=false;
        private bool assignedToOther=false;

        /// <summary>
        /// When table assignment is off, or the user is an admin, every table counts as the current
        /// user's.
        /// </summary>
        public bool GetIsAssignedToCurrentUser() {
            if (!GlobalVars.Setting.TableAssign)
                return true;

            if (GlobalVars.CurrentUser.IsAdmin)
                return true;

            return assignedToMe;
        }

        public bool GetIsAssigned()
        {
            if (!GlobalVars.Setting.TableAssign)
                return false;
            return (assignedToMe || assignedToOther);
        }

        /// <summary>
        /// This only ever sets a flag to true and leaves the AssignedTo text unchanged. A null or
        /// empty name that is not the current user's does nothing.
        /// </summary>
        public void AssignTable(string UserName)
        {
            if (GlobalVars.CurrentUser != null && GlobalVars.CurrentUser.UserName.Equals(UserName))
            {
                assignedToMe = true;
            }
            else
            {
                if (!string.IsNullOrEmpty(UserName))
                {
                    assignedToOther = true;
                }
            }
        }

        /// <summary>
        /// Removes the name from the comma-separated AssignedTo list by exact, case-sensitive match
        /// with no trimming. Example: "u1,u2" without "u2" becomes "u1". The name is removed
        /// whether or not it is the current user's.
        /// </summary>
        public void UnAssignTable(string UserName)
        {

            if (GlobalVars.CurrentUser != null && GlobalVars.CurrentUser.UserName.Equals(UserName))
            {
                assignedToMe = false;
                if (!string.IsNullOrEmpty(AssignedTo))
                {
                    this.AssignedTo = string.Join(",", AssignedTo.Split(',').ToList().Where((q) => { return !q.Equals(UserName); }).ToList());
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(AssignedTo))
                {
                    this.AssignedTo = string.Join(",", AssignedTo.Split(',').ToList().Where((q) => { return !q.Equals(UserName); }).ToList());
                }
            }
            // This is recomputed in every case: assignedToOther is true if any name is left in the
            // list.
            assignedToOther = !string.IsNullOrEmpty(this.AssignedTo);
        }

        /// <summary>
        /// Shows the date only when the value is a full day or more old. Example: 25 hours ago
        /// gives "dd.MM HH:mm"; 3 hours ago gives "HH:mm".
        /// </summary>
        public string OpenedAtToString
        {
            get
            {
                if (OpenedAt == null)
                {
                    return null;
                }
                if ((DateTime.Now - OpenedAt.Value).TotalDays >= 1)
                {
                    return OpenedAt.Value.ToString("dd.MM HH:mm");
                }
                else
                {
                    return OpenedAt.Value.ToString("HH:mm");
                }
            }
        }

        public string LastOrderToString
        {
            get
            {
                if (LastOrder == null)
                {
                    return null;
                }
                if ((DateTime.Now - LastOrder.Value).TotalDays >= 1)
                {
                    return LastOrder.Value.ToString("dd.MM HH:mm");
                }
                else
                {
                    return LastOrder.Value.ToString("HH:mm");
                }
            }
        }

        /// <summary>
        /// Elapsed time since opening. Example: 1 day 3 hours 5 minutes gives "1.03:05"; under a
        /// day the day part is dropped.
        /// </summary>
        public string DurationToString
        {
            get
            {
                if (OpenedAt == null)
                {
                    return null;
                }
                if ((DateTime.Now - OpenedAt.Value).TotalDays >= 1)
                {
                    return (DateTime.Now - OpenedAt.Value).ToString(@"d\.hh\:mm");
                }
                else
                {
                    return (DateTime.Now - OpenedAt.Value).ToString(@"hh\:mm");
                }
            }
        }

        public string LastOrderDurationToString
        {
            get
            {
                if (LastOrder == null)
                {
                    return null;
                }
                if ((DateTime.Now - LastOrder.Value).TotalDays >= 1)
                {
                    return (DateTime.Now - LastOrder.Value).ToString(@"d\.hh\:mm");
                }
                else
                {
                    return (DateTime.Now - LastOrder.Value).ToString(@"hh\:mm");
                }
            }
        }

        public bool Visible = true;

        public OnTableCustomerInfo()
        {

        }

        /// <summary>
        /// The columns Pieces, total, ItemCount, IsCustomer, ID_Table and ID_Area must not be
        /// DBNull, because Convert throws on DBNull.
        /// </summary>
        public OnTableCustomerInfo(DataRow Data)
        {
            IsCustomer = Convert.ToInt32(Data["IsCustomer"]) == 1;
            Id = Convert.ToInt32(Data["ID_Table"]);
            AreaId = Convert.ToInt32(Data["ID_Area"]);
            AreaDescription = Data["AreaDesc"].ToString();
            AreaBackColor = Data["AreaBackColor"].ToString();
            Description = Data["TableDesc"].ToString();
            TotalPieces = Convert.ToInt32(Data["Pieces"]);
            GrossTotal = Convert.ToDecimal(Data["total"]);
            ItemCount = Convert.ToInt32(Data["ItemCount"]);
            if (GlobalVars.Setting.TableAssign && !Convert.IsDBNull(Data["AssignedToMe"]))
            {
               assignedToMe= Convert.ToInt32(Data["AssignedToMe"]) == 1;
            }
            if (GlobalVars.Setting.TableAssign && !Convert.IsDBNull(Data["AssignedToOther"]))
            {
               assignedToOther= Convert.ToInt32(Data["AssignedToOther"]) == 1;
            }

            if (!Convert.IsDBNull(Data["LastOrder"]))
            {
                LastOrder = Convert.ToDateTime(Data["LastOrder"]);
                TimeSpan OpenTime = DateTime.Now - LastOrder.Value;
                MinutesNoOrder = OpenTime.TotalMinutes;
                // The "hh" format drops whole days. Example: 26 hours since the last order shows
                // "02:00", while MinutesNoOrder keeps 1560.
                NoOrderTime = OpenTime.ToString(@"hh\:mm");
                // Example: with a warning limit of 30, a table idle for 45 minutes gets the
                // warning colour and one idle for 10 minutes gets the with-order colour.
                if (MinutesNoOrder >= GlobalVars.Setting.TableWarningMinutes)
                {
                    BackColor = GlobalVars.Setting.TableOrderWarningColorHtml;
                }
                else
                {
                    BackColor = GlobalVars.Setting.TableWithOrderColorHtml;
                }

            }
            else
            {
                BackColor = GlobalVars.Setting.TableNoOrderColorHtml;
            }
            if (!Convert.IsDBNull(Data["OpenedAt"]))
            {
                OpenedAt = Convert.ToDateTime(Data["OpenedAt"]);
                TimeSpan OpenTime = DateTime.Now - OpenedAt.Value;
                MinutesOpen = OpenTime.TotalMinutes;
                this.OpenTime = OpenTime.ToString(@"hh\:mm");
            }
            if (!Convert.IsDBNull(Data["OpenedByUser"]))
            {
                TableOpener = Data["OpenedByUser"].ToString();
            }
            // An expired lock is cleared to null. The lock user and POS are read only for an
            // active lock, so IsLocked stays false for stale rows.
            if (!Convert.IsDBNull(Data["LockedUntil"]))
            {
                LockedUntil = Convert.ToDateTime(Data["LockedUntil"]);
                if (LockedUntil > DateTime.Now)
                {
                    LockedByUser = Data["LockedByUser"].ToString();
                    LockedByPos = Convert.ToInt32(Data["LockedByPos"]);
                } else
                {
                    LockedUntil = null;
                }
            }
            // A table is visible if it has no opener, was opened by the database user, or the
            // authorization bits include CanAccessAllTables. This test must come after the
            // assignment flags are read above.
            Visible = string.IsNullOrEmpty(TableOpener) || (TableOpener == GlobalVars.Setting.DatabaseUser) || ((GlobalVars.Setting.UserAuthorization & Right.CanAccessAllTables) > 0);
            if (this.Visible == true) {
                // Even a visible table is hidden when assignment is on and someone else holds it.
                // Admins pass GetIsAssignedToCurrentUser, so they still see it.
                if (GlobalVars.Setting.TableAssign && this.GetIsAssigned() && !this.GetIsAssignedToCurrentUser()) {
                    this.Visible = false;
                }
            }
        }
    }

    /// <summary>
    /// Reuses the table view for a single chair. Its constructor reads no lock, assignment or
    /// opener columns and always leaves the chair visible.
    /// </summary>
    public class OnChairInfo : OnTableCustomerInfo
    {
        public int ChairNumber { get; set; }

        public OnChairInfo()
        {

        }

        public OnChairInfo(DataRow Data)
        {
            IsCustomer = false;
            Id = Convert.ToInt32(Data["ID_Table"]);
            AreaId = Convert.ToInt32(Data["ID_Area"]);
            // Chairs get a fixed area text and grey colour instead of area columns. The chair
            // number column is read as "ChairNUmber" and also becomes the Description.
            AreaDescription = "-";
            AreaBackColor = "#e5e5e5";
            ChairNumber = Convert.ToInt32(Data["ChairNUmber"]);
            Description = Data["ChairNUmber"].ToString();
            TotalPieces = Convert.ToInt32(Data["Pieces"]);
            GrossTotal = Convert.ToDecimal(Data["total"]);
            ItemCount = Convert.ToInt32(Data["ItemCount"]);

            if (!Convert.IsDBNull(Data["LastOrder"]))
            {
                LastOrder = Convert.ToDateTime(Data["LastOrder"]);
                TimeSpan OpenTime = DateTime.Now - LastOrder.Value;
                MinutesNoOrder = OpenTime.TotalMinutes;
                NoOrderTime = OpenTime.ToString(@"hh\:mm");
                if (MinutesNoOrder >= GlobalVars.Setting.TableWarningMinutes)
                {
                    BackColor = GlobalVars.Setting.TableOrderWarningColorHtml;
                }
                else
                {
                    BackColor = GlobalVars.Setting.TableWithOrderColorHtml;
                }

            }
            else
            {
                BackColor = GlobalVars.Setting.TableNoOrderColorHtml;
            }
            if (!Convert.IsDBNull(Data["OpenedAt"]))
            {
                OpenedAt = Convert.ToDateTime(Data["OpenedAt"]);
                TimeSpan OpenTime = DateTime.Now - OpenedAt.Value;
                MinutesOpen = OpenTime.TotalMinutes;
                this.OpenTime = OpenTime.ToString(@"hh\:mm");
            }

            Visible = true;
        }
    }
}
