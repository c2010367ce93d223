namespace privitix.classes.webtouchinterop
{
    public static class WebTouchDataClass
    {
        /// <summary>
        /// Rechnungsbuttons der Web-Oberfläche (#billingButtons_ID); die IDs sind die
        /// GlobalVars.ButtonActions, wie sie frmTouchMe für uctmBillingButtons verwendet.
        /// </summary>
        public enum WebTouchButtons
        {
            TableButton = (int)GlobalVars.ButtonActions.Tisch,
            InvoiceButton = (int)GlobalVars.ButtonActions.Rechnung,
            CustomerButton = (int)GlobalVars.ButtonActions.Kunden,
            SplitSaleButton = (int)GlobalVars.ButtonActions.OffeneTische,
            DiscountButton = (int)GlobalVars.ButtonActions.Weiteres,
            PrintOpenOrder = (int)GlobalVars.ButtonActions.ExpressPayment,
            CardButton = (int)GlobalVars.ButtonActions.GuthabenLaden,
            GiftCardButton = (int)GlobalVars.ButtonActions.GuthabenLeeren,
            SubstractCustomerMoney = (int)GlobalVars.ButtonActions.DeliveryNote
        }

        /// <summary>
        /// Die Button-ID, wie sie SetBillingButton* an die Seite gibt.
        /// </summary>
        public static int ToInt(this WebTouchButtons Button)
        {
            return (int)Button;
        }
    }
}
