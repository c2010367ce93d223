namespace privitix.classes
{
    public static partial class GlobalVars
    {
        #region enums

        /// <summary>
        /// Rechte-Bits in Setting.UserAuthorization, dieselben Bits wie BinaryUserRight. Lager
        /// ist das Tagesabschluss-Bit (4), das auch Kassabuch und Kassenaktionen freigibt.
        /// </summary>
        [System.Flags]
        public enum AuthLevel : long
        {
            Stock = (long)BinaryUserRight.Stock,
            Lager = (long)BinaryUserRight.DayClose,
            Sales = (long)BinaryUserRight.Sale,
            Storno = (long)BinaryUserRight.Storno,
            Umlagern = (long)BinaryUserRight.Umlagern,
            Wareneingang = (long)BinaryUserRight.Wareneingang,
            LossIntern = (long)BinaryUserRight.Intern,
            LossBruch = (long)BinaryUserRight.Bruch,
            LossEmployee = (long)BinaryUserRight.Mitarbeiter,
            LossInvite = (long)BinaryUserRight.Einladung,
            LossChef = (long)BinaryUserRight.Chef
        }

        /// <summary>
        /// Verlustarten als Billing.SoldCategory-Werte (Tag der Verlust-Buttons).
        /// </summary>
        public enum LossOption
        {
            Intern = (int)Billing.SoldCategory.Intern,
            Bruch = (int)Billing.SoldCategory.Bruch,
            Employee = (int)Billing.SoldCategory.Mitarbeiter,
            Invite = (int)Billing.SoldCategory.Einladung,
            Chef = (int)Billing.SoldCategory.Chef
        }

        public enum CancelOption
        {
            Cancel = (int)Billing.SoldCategory.Storno,
            CancelBill = (int)Billing.SoldCategory.StornoAufTisch
        }

        /// <summary>
        /// IDs der Buttons im Tischkontext; die Seite gibt sie an openTableButtonClicked zurück,
        /// daher die Werte von TableButtonActions. Table ist der Tisch-Button der Rechnungsbuttons.
        /// </summary>
        public enum ScreenIDs
        {
            Print = (int)TableButtonActions.Drucken,
            BillSelection = (int)TableButtonActions.AuswahlBuchen,
            Rebook = (int)TableButtonActions.Umbuchen,
            Split = (int)TableButtonActions.Splitten,
            ClearTable = (int)TableButtonActions.Storno,
            SelectedTable = (int)TableButtonActions.Liste,
            Time = (int)TableButtonActions.Zeit,
            Articles = (int)TableButtonActions.Artikel,
            User = (int)TableButtonActions.User,
            Chairs = (int)TableButtonActions.Chair,
            BillAll = (int)TableButtonActions.GetAll,
            Rebate = (int)TableButtonActions.RabattAufTisch,
            AddCustomerToTable = (int)TableButtonActions.CustomerShare,
            Eat = (int)TableButtonActions.Invitation,
            RebateOnTable = (int)TableButtonActions.RabattCode,
            Table = (int)ButtonActions.Tisch
        }

        /// <summary>
        /// Bildschirmnummern der Web-Oberfläche (wie WebTouchInterop.MainScreens).
        /// </summary>
        public enum GuiId
        {
            Selection = 0,
            Billing = 1,
            Table = 2
        }

        /// <summary>
        /// IDs der Rechnungsbuttons (#billingButtons_ID), die Werte der ButtonActions.
        /// </summary>
        public enum BillingButtons
        {
            SelectionToPayed = (int)ButtonActions.Tisch,
            OpenTables = (int)ButtonActions.OffeneTische
        }

        public enum ContainerGroups
        {
            BillingButtons = 1
        }

        public enum TouchColumn
        {
            C6 = 6
        }

        public enum TouchRow
        {
            R1 = 1
        }

        public enum ErrorTypes
        {
            DatabaseError = 1
        }

        #endregion
    }
}
