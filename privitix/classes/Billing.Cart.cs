using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using cardsandkeys.classes;
using privitix.classes.entity;

namespace privitix.classes
{
    /// <summary>
    /// Warenkorb und Zahlungen: Artikel hinzufügen, ändern, löschen, Zahlungen, Aktionen und Gutscheine
    /// </summary>
    public partial class Billing
    {
        #region Variables

        private int? m_lastUsedPaymentCategoryId;

        #endregion

        #region Properties

        /// <summary>
        /// Zahlungsart der zuletzt gebuchten Zahlung, null solange keine gebucht wurde
        /// </summary>
        public int? LastUsedPaymentCategoryId
        {
            get
            {
                return m_lastUsedPaymentCategoryId;
            }
        }

        #endregion

        #region Items

        /// <summary>
        /// Adds an item from the price list, found by IdField (ID_BuffetMenue, MenueNr, DispensingSystemCode ...).
        /// A given Price is the unit price when PriceIsUnitPrice is set, otherwise the total of the line.
        /// Returns false when the item is not in the price list.
        /// </summary>
        public bool AddMenue(int Id, decimal Pieces, string IdField = PRICELIST_ID_FIELD, string SellType = DEFAULT_SELL_TYPE,
            bool IsSideDish = false, decimal? Price = null, bool PriceIsUnitPrice = false, string TextEntered = null,
            bool IsAddition = false, int? CourseNr = null, long SideDishFrom = 0, string ProductionInfo = null,
            int? PersonId = null, bool EnterPrice = false, bool EnterText = false)
        {
            try
            {
                PriceListItem item = GlobalVars.DataBase.GetPriceListItem(Id, IdField, false, SellType);
                if (item == null)
                {
                    return false;
                }
                CartItem cartItem = new CartItem(item);
                cartItem.SellType = SellType;
                cartItem.IsAddition = IsAddition;
                cartItem.PersonId = PersonId;
                cartItem.PermitEnterPrice = cartItem.PermitEnterPrice || EnterPrice;
                cartItem.PermitEnterText = cartItem.PermitEnterText || EnterText;
                if (CourseNr != null)
                {
                    cartItem.CourseNr = CourseNr;
                }
                if (TextEntered != null)
                {
                    cartItem.TextEntered = TextEntered;
                }
                if (ProductionInfo != null)
                {
                    cartItem.ProductionInfo = ProductionInfo;
                }
                // Bei Storno wird die Menge negativ gebucht
                if (m_cancellation)
                {
                    Pieces = -Pieces;
                }
                SetQuantity(cartItem, Pieces);
                if (Price != null)
                {
                    // A total is spread over the quantity: 12.00 for 3 pieces gives 4.00 each.
                    decimal quantity = cartItem.Pieces * (cartItem.Weight ?? 1);
                    cartItem.GrossPrice = PriceIsUnitPrice || quantity == 0 ? Price.Value : Price.Value / quantity;
                    cartItem.TextPriceSet = true;
                }
                if (SideDishFrom > 0)
                {
                    CartItem mainItem = _cart.Items.FirstOrDefault(q => q.SaleCounter == SideDishFrom && !q.IsSideDishFrom.HasValue);
                    if (mainItem != null)
                    {
                        AddSideDishToCart(mainItem, cartItem);
                        return true;
                    }
                }
                AddItemToCart(cartItem, IsSideDish);
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.AddMenue", true);
                return false;
            }
        }

        /// <summary>
        /// Adds the item with this EAN (barcode scan)
        /// </summary>
        public bool AddMenue(string EAN, decimal Pieces)
        {
            try
            {
                PriceListItem item = GlobalVars.DataBase.GetPriceListItemByEAN(EAN, false);
                if (item == null)
                {
                    ThrowBillingError(Privitix.Languages.Resources.Error_EanNotFound);
                    return false;
                }
                return AddMenue(item.Id, Pieces, PRICELIST_ID_FIELD, DEFAULT_SELL_TYPE);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.AddMenue", true);
                return false;
            }
        }

        /// <summary>
        /// Adds a cart item. A main item takes the next sale counter; a side dish joins the last main item.
        /// The current rebate, sold category and course apply, and the item's additions follow it.
        /// </summary>
        public void AddItemToCart(CartItem cartItem, bool IsSideDish)
        {
            try
            {
                GlobalVars.Action();
                LastBillingAction = DateTime.Now;
                if (cartItem == null)
                {
                    return;
                }
                cartItem.SoldCategoryId = (int)m_soldcategory;
                if (string.IsNullOrEmpty(cartItem.UserName))
                {
                    cartItem.UserName = GlobalVars.Setting.DatabaseUser;
                }
                if (cartItem.CourseNr == null)
                {
                    cartItem.CourseNr = m_currentcourse;
                }
                if (cartItem.EnterWeight && cartItem.Tare == null && m_tareWeight != 0)
                {
                    cartItem.Tare = m_tareWeight;
                }
                // Rabatt: Preis wird um den Prozentsatz reduziert, z.B. 10.00 mit 0.1 ergibt 9.00
                if (m_rebate != 0 && !cartItem.IsAddition && cartItem.GivenRebatePercentage != m_rebate)
                {
                    cartItem.GrossPrice = cartItem.GrossPrice / (1 - cartItem.GivenRebatePercentage) * (1 - m_rebate);
                    cartItem.GivenRebatePercentage = m_rebate;
                }

                CartItem mainItem = null;
                if (IsSideDish)
                {
                    mainItem = _cart.Items.LastOrDefault(q => !q.IsSideDishFrom.HasValue);
                }
                if (mainItem != null)
                {
                    AddSideDishToCart(mainItem, cartItem);
                }
                else
                {
                    m_salecounter++;
                    cartItem.SaleCounter = m_salecounter;
                    cartItem.IsSideDishFrom = null;
                    cartItem.ParentItem = null;
                    List<CartItem> sideDishes = cartItem.SideDishItems.ToList();
                    cartItem.SideDishItems.Clear();
                    _cart.Items.Add(cartItem);
                    // Beilagen aus Bestellungen (mobil, Tischbestellung) folgen dem Hauptartikel
                    foreach (CartItem sideDish in sideDishes.Where(q => q != null))
                    {
                        AddSideDishToCart(cartItem, sideDish);
                    }
                    if (cartItem.AdditionCount > 0 && !cartItem.IsAddition)
                    {
                        AddAddition(cartItem.Id, cartItem.Pieces, cartItem.SaleCounter, cartItem.CourseNr);
                    }
                }

                if (GlobalVars.Setting.ResetRebateOnItemBook)
                {
                    m_rebate = 0;
                }
                CalculateTotal();
                CartChanged();
                Task.Run(() => BackupCartData());
                Task.Run(() => GlobalVars.UpdateSaleInfoAsync());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.AddItemToCart", true);
            }
        }

        /// <summary>
        /// A side dish shares the sale counter of its main item and points to it.
        /// </summary>
        private void AddSideDishToCart(CartItem mainItem, CartItem sideDish)
        {
            sideDish.SaleCounter = mainItem.SaleCounter;
            sideDish.IsSideDishFrom = mainItem.SaleCounter;
            sideDish.ParentItem = mainItem;
            sideDish.SoldCategoryId = mainItem.SoldCategoryId;
            if (sideDish.CourseNr == null)
            {
                sideDish.CourseNr = mainItem.CourseNr;
            }
            if (string.IsNullOrEmpty(sideDish.UserName))
            {
                sideDish.UserName = mainItem.UserName;
            }
            // Nach dem letzten Artikel dieses Hauptartikels einfügen
            int index = _cart.Items.IndexOf(_cart.Items.Last(q => q.SaleCounter == mainItem.SaleCounter));
            _cart.Items.Insert(index + 1, sideDish);
            _cart.CalcSideDishItemCounter(mainItem.SaleCounter);
        }

        /// <summary>
        /// Weighed items carry the amount as weight and only its sign as pieces.
        /// </summary>
        private void SetQuantity(CartItem cartItem, decimal Quantity)
        {
            if (cartItem.EnterWeight)
            {
                cartItem.Weight = Math.Abs(Quantity);
                cartItem.Pieces = Math.Sign(Quantity);
            }
            else
            {
                cartItem.Pieces = Quantity;
            }
        }

        /// <summary>
        /// Changes the pieces of an item (its side dishes keep their ratio) and, when Total is given,
        /// the price, so that the line comes to Total.
        /// </summary>
        public void UpdateItem(CartItem cartItem, decimal Pieces, decimal? Total)
        {
            try
            {
                GlobalVars.Action();
                LastBillingAction = DateTime.Now;
                decimal oldPieces = cartItem.Pieces;
                cartItem.Pieces = Pieces;
                if (!cartItem.IsSideDishFrom.HasValue && oldPieces != 0)
                {
                    foreach (CartItem sideDish in _cart.Items.Where(q => q.IsSideDishFrom == cartItem.SaleCounter).ToList())
                    {
                        sideDish.Pieces = sideDish.Pieces * Pieces / oldPieces;
                    }
                    _cart.CalcSideDishItemCounter(cartItem.SaleCounter);
                }
                decimal quantity = Pieces * (cartItem.Weight ?? 1);
                if (Total != null && quantity != 0)
                {
                    cartItem.GrossPrice = Total.Value / quantity;
                    cartItem.TextPriceSet = true;
                }
                CalculateTotal();
                CartChanged();
                Task.Run(() => BackupCartData());
                Task.Run(() => GlobalVars.UpdateSaleInfoAsync());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.UpdateItem", true);
            }
        }

        /// <summary>
        /// Sets the weight of a weighed item, e.g. after reading the scale.
        /// </summary>
        public void UpdateItemWeight(CartItem cartItem, decimal Weight)
        {
            try
            {
                GlobalVars.Action();
                LastBillingAction = DateTime.Now;
                cartItem.Weight = Weight;
                CalculateTotal();
                CartChanged();
                Task.Run(() => BackupCartData());
                Task.Run(() => GlobalVars.UpdateSaleInfoAsync());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.UpdateItemWeight", true);
            }
        }

        /// <summary>
        /// Removes an item; a main item takes its side dishes and additions with it.
        /// </summary>
        public void DeleteItem(CartItem cartItem)
        {
            try
            {
                GlobalVars.Action();
                LastBillingAction = DateTime.Now;
                List<CartItem> itemsToDelete = new List<CartItem> { cartItem };
                if (!cartItem.IsSideDishFrom.HasValue)
                {
                    itemsToDelete.AddRange(_cart.Items.Where(q => q.IsSideDishFrom == cartItem.SaleCounter));
                }
                foreach (CartItem item in itemsToDelete)
                {
                    _cart.Items.Remove(item);
                    _cart.CanceledItems.Add(item);
                }
                if (cartItem.IsSideDishFrom.HasValue)
                {
                    _cart.CalcSideDishItemCounter(cartItem.IsSideDishFrom.Value);
                }
                CalculateTotal();
                CartChanged();
                Task.Run(() => BackupCartData());
                Task.Run(() => GlobalVars.UpdateSaleInfoAsync());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.DeleteItem", true);
            }
        }

        /// <summary>
        /// Legacy screen: asks for the side dishes of the main item with this sale counter.
        /// </summary>
        public void GetSideDish(long SaleCounter)
        {
            try
            {
                CartItem mainItem = _cart.Items.FirstOrDefault(q => q.SaleCounter == SaleCounter && !q.IsSideDishFrom.HasValue);
                if (mainItem == null)
                {
                    return;
                }
                PriceListItem parent = GlobalVars.DataBase.GetPriceListItem(mainItem.Id, PRICELIST_ID_FIELD, false, DEFAULT_SELL_TYPE);
                if (parent == null || parent.MaxSideDish == 0)
                {
                    return;
                }
                using (frmSideDishes f = new frmSideDishes())
                {
                    f.ParentItem = parent;
                    f.ShowDialog();
                    foreach (CartItem selected in f.SelectedSideDish.ToList())
                    {
                        PriceListItem item = GlobalVars.DataBase.GetPriceListItem(selected.ID_Sell, PRICELIST_ID_FIELD, false, DEFAULT_SELL_TYPE);
                        if (item != null)
                        {
                            CartItem sideDish = new CartItem(item);
                            sideDish.Pieces = mainItem.Pieces;
                            AddSideDishToCart(mainItem, sideDish);
                        }
                    }
                }
                CalculateTotal();
                CartChanged();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.GetSideDish", true);
            }
        }

        /// <summary>
        /// Runs the sale (promotion) calculation on the cart and recalculates the totals.
        /// </summary>
        public async Task CalculateSale(Sale.SaleCategory CalcSaleBy)
        {
            try
            {
                await m_sale.CalculateSaleOnCart(_cart, GlobalVars.Customer.ID_Person, CalcSaleBy);
                CalculateTotal();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.CalculateSale", true);
            }
        }

        /// <summary>
        /// Counts the redeems of the coded sales that the booked items used.
        /// </summary>
        private void SetBookedSalesRedeemed()
        {
            try
            {
                foreach (Sale sale in m_sale.SaleList.Where(q => q.RedeemsOpen != null).ToList())
                {
                    List<CartItem> saleItems = _cart.Items.Where(q => q.SaleId == sale.Id).ToList();
                    if (saleItems.Count == 0)
                    {
                        continue;
                    }
                    // By item each piece is one redeem, otherwise the booking counts once.
                    int redeemed = sale.CalcSaleBy == Sale.SaleCategory.Item ? (int)saleItems.Sum(q => q.Pieces) : 1;
                    sale.RedeemsOpen = sale.RedeemsOpen.Value - redeemed;
                    saleItems.ForEach(q => q.SaleCalculated = true);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.SetBookedSalesRedeemed", true);
            }
        }

        /// <summary>
        /// Loads the sale of a rebate code (asked for when RebateCode is null). Without OnOpenTable the
        /// cart is calculated with it at once; on an open table the caller books the table lines and
        /// the sale is only held for the bill.
        /// </summary>
        public void CreatRebateByCode(string RebateCode, bool OnOpenTable)
        {
            try
            {
                GlobalVars.Action();
                if (RebateCode == null)
                {
                    using (frmCode f = new frmCode())
                    {
                        f.ShowDialog();
                        if (f.IsDisposed)
                        {
                            return;
                        }
                        RebateCode = f.Code;
                    }
                }
                if (string.IsNullOrEmpty(RebateCode))
                {
                    return;
                }
                Task.Run(() => m_sale.AddSaleScheduleByCode(RebateCode)).Wait();
                if (!OnOpenTable)
                {
                    Task.Run(() => CalculateSale(Sale.SaleCategory.Item)).Wait();
                    CartChanged();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.CreatRebateByCode", true);
            }
        }

        #endregion

        #region Vouchers

        /// <summary>
        /// Legacy screen: asks for the value and adds one voucher.
        /// </summary>
        public void CreateVoucher()
        {
            using (frmNumber f = new frmNumber())
            {
                f.ShowDialog();
                if (!f.IsDisposed && f.Number > 0)
                {
                    CreateVoucher(1, f.Number);
                }
            }
        }

        /// <summary>
        /// Adds Pieces voucher lines of VoucherValue. Each line gets its own code when the bill is
        /// created (from TextEntered); the sale of a voucher is no revenue, so the line is booked at
        /// zero and its value goes into a negative voucher payment that the customer pays.
        /// </summary>
        public void CreateVoucher(int Pieces, decimal VoucherValue)
        {
            try
            {
                if (!GlobalVars.Setting.CreateVoucher || Pieces <= 0 || VoucherValue <= 0)
                {
                    return;
                }
                PriceListItem item = GlobalVars.DataBase.GetPriceListItem(GlobalVars.Setting.VoucherProductId, PRICELIST_ID_FIELD, false, DEFAULT_SELL_TYPE);
                if (item == null)
                {
                    ThrowBillingError(Privitix.Languages.Resources.Error_ProductNotFonud);
                    return;
                }
                for (int i = 0; i < Pieces; i++)
                {
                    CartItem cartItem = new CartItem(item);
                    cartItem.Pieces = 1;
                    cartItem.GrossPrice = 0;
                    cartItem.VoucherTotal = VoucherValue;
                    cartItem.TextEntered = VoucherValue.ToString("0.00", new CultureInfo("de-AT"));
                    AddItemToCart(cartItem, false);
                }
                AddPayment(GlobalVars.Setting.VoucherPaymentCategory, -VoucherValue * Pieces, false, null, null);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.CreateVoucher", true);
            }
        }

        /// <summary>
        /// Legacy screen: asks for a voucher code and shows its value.
        /// </summary>
        public void GetVoucher()
        {
            try
            {
                using (frmCode f = new frmCode())
                {
                    f.ShowDialog();
                    if (f.IsDisposed || string.IsNullOrEmpty(f.Code))
                    {
                        return;
                    }
                    decimal value = GlobalVars.WebTransfer.GetVoucherValue(f.Code.ToLower());
                    ShowMessage("Gutschein " + f.Code + ": " + value.ToString("#,##0.00"));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.GetVoucher", true);
            }
        }

        #endregion

        #region Payments

        /// <summary>
        /// Adds a payment. A card result decides whether it succeeded, any other payment is made
        /// by DoPayments (which opens the drawer for it); a redeemed voucher is noted for the bill. RaisePaymentChanged false is for corrections the cashier did not make.
        /// </summary>
        public void AddPayment(int PaymentCategoryId, decimal Amount, bool RaisePaymentChanged = true, CardPaymentResult PaymentResult = null, Voucher RedeemedVoucher = null)
        {
            try
            {
                GlobalVars.Action();
                LastBillingAction = DateTime.Now;
                PaymentCategory category = GlobalVars.DataBase.PaymentCategoryList.Find(p => p.Id == PaymentCategoryId);
                if (category == null)
                {
                    ThrowBillingError("Zahlungsart " + PaymentCategoryId.ToString() + " nicht gefunden");
                    return;
                }
                PaymentItem payment = new PaymentItem(category, Amount);
                payment.PaymentResult = PaymentResult;
                payment.PaymentSucceed = PaymentResult != null && PaymentResult.IsOk;
                _cart.Payments.Add(payment);

                if (RedeemedVoucher != null)
                {
                    _voucherRedeemedList.Add(RedeemedVoucher);
                }
                if (!string.IsNullOrEmpty(category.InvoicePrinterName))
                {
                    m_changePrinterByPayment = category.InvoicePrinterName;
                }
                CalculateTotal();
                if (RaisePaymentChanged)
                {
                    // Zahlungsbeträge derselben Zahlungsart werden aufsummiert (siehe FirstPaymentWithId)
                    if (m_lastUsedPaymentCategoryId != PaymentCategoryId)
                    {
                        m_lastpaymentamount = 0;
                    }
                    m_lastUsedPaymentCategoryId = PaymentCategoryId;
                    m_lastpaymentamount += Amount;
                    PaymentChanged();
                }
                Task.Run(() => BackupCartData());
                Task.Run(() => GlobalVars.UpdateSaleInfoAsync());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.AddPayment", true);
            }
        }

        /// <summary>
        /// Sets the amount of the payment with this payment category.
        /// </summary>
        public void ChangePayment(int PaymentCategoryId, decimal Amount)
        {
            try
            {
                GlobalVars.Action();
                PaymentItem payment = _cart.Payments.FirstOrDefault(p => p.Id == PaymentCategoryId);
                if (payment == null)
                {
                    return;
                }
                payment.Amount = Amount;
                if (m_lastUsedPaymentCategoryId == PaymentCategoryId)
                {
                    m_lastpaymentamount = _cart.Payments.Where(p => p.Id == PaymentCategoryId).Sum(p => p.Amount);
                }
                CalculateTotal();
                PaymentChanged();
                Task.Run(() => BackupCartData());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.ChangePayment", true);
            }
        }

        /// <summary>
        /// Removes all payments of this payment category; removing the voucher payment drops the
        /// redeemed vouchers as well.
        /// </summary>
        public void DeletePayment(int PaymentCategoryId)
        {
            try
            {
                GlobalVars.Action();
                _cart.DeletePaymentById(PaymentCategoryId);
                if (PaymentCategoryId == GlobalVars.Setting.VoucherPaymentCategory)
                {
                    _voucherRedeemedList.Clear();
                }
                if (m_lastUsedPaymentCategoryId == PaymentCategoryId)
                {
                    m_lastpaymentamount = 0;
                }
                CalculateTotal();
                PaymentChanged();
                Task.Run(() => BackupCartData());
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Billing.DeletePayment", true);
            }
        }

        #endregion

        #region Fiskaltrust FON

        /// <summary>
        /// Synchronous form of SendZeroBillAsync (checks the monthly zero bill on FinanzOnline).
        /// </summary>
        public void SendZeroBill()
        {
            // Task.Run keeps the awaited work off the UI context, so waiting here cannot deadlock.
            Task.Run(() => SendZeroBillAsync()).Wait();
        }

        /// <summary>
        /// Synchronous form of CheckAndSetSignatureCardStateAsync. Returns false when the check could
        /// not run (no fiskaltrust, no FON check, offline or no connection).
        /// </summary>
        public bool CheckAndSetSignatureCardState()
        {
            // Same condition as in CheckAndSetSignatureCardStateAsync
            if (!(GlobalVars.Setting.RunFiskaltrust && GlobalVars.Setting.FONCheck && !GlobalVars.WebTransfer.RunOffline && GlobalVars.WebTransfer.IsConnected(true)))
            {
                return false;
            }
            Task.Run(() => CheckAndSetSignatureCardStateAsync()).Wait();
            return true;
        }

        #endregion
    }
}
