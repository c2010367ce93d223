/*
 * Decides whether the cashier screen may be locked after a period without a login, going by
 * settings, the current user's last login time and which forms are open. LockRequired checks the
 * timeout and that no sale data or payment is pending, then defers to LockPermitted, which allows
 * a lock only while every visible form is one of the listed forms. ResetLockTimer restarts the
 * timeout by moving the user's login time to now.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace privitix.classes
{
    public class Locking
    {
        /// <summary>
        /// Forms are matched by Name. LockFormList hands out this same static list, so a change
        /// made through it affects every Locking.
        /// </summary>
        private static List<String> m_lockFormlist = new List<string>() { "frmTouchMe", "frmTableSelect", "frmInfo" };

        public DateTime LastSucceededLogin
        {
            get
            {
                if (GlobalVars.CurrentUser == null)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    return GlobalVars.CurrentUser.LastLoginTime;
                }
            }
        }

        public void ResetLockTimer()
        {
            // A login time already later than now is left unchanged.
            if (GlobalVars.CurrentUser != null && GlobalVars.CurrentUser.LastLoginTime < DateTime.Now)
            {
                GlobalVars.CurrentUser.LastLoginTime = DateTime.Now;
            }
        }

        public Boolean LockRequired
        {
            get
            {
                if (GlobalVars.Setting.lock_cashier)
                {
                    // With lock_seconds 300 and a last login at 10:00:00, this passes after
                    // 10:05:00. With no current user the login time is DateTime.MinValue, so it
                    // passes at once.
                    if (LastSucceededLogin.AddSeconds(GlobalVars.Setting.lock_seconds) < DateTime.Now)
                    {
                        if (GlobalVars.DataBase.SaleDataCount == 0 && GlobalVars.Billing.CurrentCart.Payments.Count == 0)
                        {
                            return LockPermitted;
                        }
                    }
                }

                return false;
            }
        }

        public Boolean LockPermitted
        {
            get
            {
                try
                {
                    if (GlobalVars.Setting.lock_cashier == false)
                    {
                        return false;
                    }

                    if (GlobalVars.IsClosing == true)
                    {
                        return false;
                    }

                    foreach (Form frm in Application.OpenForms)
                    {
                        if (frm.Visible && !m_lockFormlist.Contains(frm.Name))
                        {
                            return false;
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "Locking.LockPermitted");
                    return false;
                }
            }
        }

        public List<String> LockFormList
        {
            get
            {
                return m_lockFormlist;
            }
        }
    }
}
