/*
 * Holds one point-of-sale cart: the ordered items, payments, canceled items, cash handed over and
 * a per-cart Uid. Totals, validity and bill checks are computed on demand from the item and
 * payment lists together with the shared GlobalVars billing and settings state. AggregateCartItems
 * merges identical entries: CreateHashKeys first gives every side dish a key, combines duplicate
 * side dishes under each main dish, and hashes each main dish together with its side-dish keys.
 * Main dishes with equal hashes are then summed, their side dishes moved over, and zero-piece
 * entries removed. The cart can also be serialized to JSON, exported as a DataTable, or turned
 * into a BlueCodeReceipt in integer cents.
 */
using cardsandkeys.classes;
using vallania.classes.entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using privitix.classes;
using System.Data;

namespace privitix.classes.entity
{
    public class Cart
    {

        private decimal _cashGiven = 0m;

        private BindingList<CartItem> _items = new BindingList<CartItem>();

        private BindingList<PaymentItem> _payments = new BindingList<PaymentItem>();

        private List<CartItem> _canceledItems = new List<CartItem>();

        /// <summary>
        /// Set when the cart is constructed and replaced with a fresh GUID by ResetUid, which Clear
        /// also calls.
        /// </summary>
        public string Uid { get; private set; } = Guid.NewGuid().ToString();

        public Cart()
        {
            // The handler is attached only to the list created here; a list assigned later through
            // the Items setter does not get it.
            this._items.ListChanged += new ListChangedEventHandler(this.ItemsListChanged);
        }

        public BindingList<CartItem> Items
        {
            get
            {
                return this._items;
            }
            set
            {
                this._items = value;
            }
        }

        public List<CartItem> CanceledItems
        {
            get { return this._canceledItems; }
            set { this._canceledItems = value; }
        }

        public BindingList<PaymentItem> Payments
        {
            get { return this._payments; }
            set { this._payments = value; }
        }

        public decimal CashGiven
        {
            get
            {
                return this._cashGiven;
            }
            set
            {
                this._cashGiven = value;
            }
        }

        /// <summary>
        /// Replaces the current items with one CartItem per row, in row order, so LastAddedItemUid
        /// and LastAddedSaleCounter then refer to the last row.
        /// </summary>
        public void CreateItemsFromDataBase(System.Data.DataTable CartItemTable)
        {
            this._items.Clear();
            foreach (DataRow r in CartItemTable.Rows)
            {
                this._items.Add(new CartItem(r));
            }
        }

        /// <summary>
        /// Each pass counts the payments with this Id and removes the first match, so every
        /// matching payment is gone when the loop ends; if none match, nothing changes.
        /// </summary>
        public void DeletePaymentById(int IdPaymentCategory)
        {
            while (this._payments.Count(p => p.Id.Equals(IdPaymentCategory)) > 0)
            {
                this._payments.Remove(this._payments.First(p => p.Id.Equals(IdPaymentCategory)));
            }
        }

        /// <summary>
        /// Besides emptying every list and zeroing the cash, this gives the cart a new Uid, so the
        /// cleared cart no longer matches its earlier identity.
        /// </summary>
        public void Clear()
        {
            this._payments.Clear();
            this._items.Clear();
            this._canceledItems.Clear();
            this._cashGiven = 0m;
            ResetUid();
        }

        /// <summary>
        /// Only a main item (one with no IsSideDishFrom) is updated. Its count is the sum of Pieces
        /// of its side dishes that are not additions, truncated to int: pieces 1.5 and 2 give 3.5,
        /// stored as 3. Nothing happens if no main item has this SaleCounter.
        /// </summary>
        public void CalcSideDishItemCounter(long SaleCounter)
        {
            var mainItem = this.Items.FirstOrDefault(q => q.SaleCounter == SaleCounter && !q.IsSideDishFrom.HasValue);
            if (mainItem != null)
            {
                int SideDishCount = (int)(this.Items.Where(q => q.IsSideDishFrom == SaleCounter && !q.IsAddition).Sum(q => q.Pieces));
                mainItem.SideDishCount = SideDishCount;
            }
        }

        /// <summary>
        /// The cart is valid only when its item count equals GlobalVars.DataBase.SaleDataCount and
        /// the items total, rounded to two places, equals GlobalVars.Billing.Total rounded the same
        /// way.
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool retVal = true;

                if (this._items.Count() != GlobalVars.DataBase.SaleDataCount)
                    return false;

                decimal paymentTotal = _payments.Sum(a => a.Amount);
                decimal itemsTotal = 0m;

                // With CalculateNetTotal, unrounded totals are summed and rounded once. Otherwise
                // each total is rounded to DecimalPlaces first with banker's rounding: two items
                // of 1.005 at two places give 1.00 + 1.00 = 2.00, whereas the net path gives 2.01.
                if (GlobalVars.Setting.CalculateNetTotal)
                    itemsTotal = Math.Round(_items.Sum(a => a.Total), 4);
                else
                    itemsTotal = _items.Sum(a => Math.Round(a.Total, GlobalVars.Setting.DecimalPlaces));
                if (Math.Round(itemsTotal, 2) != Math.Round(GlobalVars.Billing.Total, 2))
                    return false;

                return retVal;
            }
        }

        public string LastAddedItemUid
        {
            // Returns null for an empty cart.
            get { return this._items.Count() > 0 ? this._items[this._items.Count() - 1].Uid : null; }
        }

        public long LastAddedSaleCounter
        {
            // Returns 0 for an empty cart.
            get { return this._items.Count() > 0 ? this._items[this._items.Count() - 1].SaleCounter : 0; }
        }

        [JsonIgnore]
        public bool CreateBillCheck
        {
            get
            {
                // A nonzero FinalTotal always blocks the bill. When Billing.Total is zero, the
                // cart must still contain at least one payment or item; after that, the result is
                // IsValid.
                if (GlobalVars.Billing.FinalTotal != decimal.Zero)
                    return false;
                if (GlobalVars.Billing.Total == decimal.Zero)
                    if (!(this._payments.Count() > 0 || this._items.Count() > 0) || !(GlobalVars.Billing.Total == decimal.Zero))
                        return false;

                return IsValid;
            }
        }

        [JsonIgnore]
        public int PosNrRedirect
        {
            get
            {
                // Uses the first payment that carries a PosRedirect; 0 means no payment asks for a
                // redirect.
                var payment = this._payments.FirstOrDefault(q => q.PosRedirect.HasValue);
                if (payment == null)
                    return 0;
                return payment.PosRedirect.Value;
            }
        }
        public decimal ProductVoucherTotal
        {
            get { return this._items.Sum(_v => _v.VoucherTotal); }
        }
        /// <summary>
        /// Each amount is rounded to DecimalPlaces before adding: three payments of 0.333 at two
        /// places give 0.99, not 0.999.
        /// </summary>
        public decimal PaymentTotal
        {
            get
            {
                decimal paymentTotal = 0m;
                foreach (PaymentItem pi in this._payments)
                {
                    paymentTotal = paymentTotal + Math.Round(pi.Amount, GlobalVars.Setting.DecimalPlaces);
                }
                return paymentTotal;
            }
        }

        /// <summary>
        /// Rounds per item just like PaymentTotal; GetBlueCodeReceipt uses this value for the
        /// receipt total.
        /// </summary>
        public decimal ItemTotal
        {
            get
            {
                decimal itemTotal = 0m;
                foreach (CartItem i in this._items)
                {
                    itemTotal = itemTotal + Math.Round(i.Total, GlobalVars.Setting.DecimalPlaces);
                }
                return itemTotal;
            }
        }

        public int ItemCount
        {
            get { return this.Items.Count(); }
        }

        public decimal PiecesTotal
        {
            get { return this.Items.Sum(q => q.Pieces); }
        }

        public bool VoucherItemExists
        {
            // Compares the item Id with VoucherProductId, whereas AggregateCartItems excludes
            // vouchers by ID_Sell.
            get { return this.Items.Where(q => q.Id == GlobalVars.Setting.VoucherProductId).Count() > 0; }
        }

        public string ToJson()
        {
            string sPayme;

            // Serializes the whole cart, including Items, Payments and CanceledItems; members
            // marked JsonIgnore are skipped. ToString returns the same text.
            sPayme = JsonConvert.SerializeObject(this, Formatting.Indented);

            return sPayme;
        }

        public override String ToString()
        {
            return this.ToJson();
        }

        public System.Data.DataTable GetItemsTable()
        {
            System.Data.DataTable saleDataTable = new System.Data.DataTable();
            // The ObjectReader exposes the members of each CartItem as columns, and Load builds
            // the table schema from them.
            using (var reader = FastMember.ObjectReader.Create(this.Items))
            {
                saleDataTable.Load(reader);
            }
            return saleDataTable;
        }

        private void CreateHashKeys()
        {
            // Side dishes get their keys first so that each main-dish hash below can include them.
            foreach (CartItem ci in this.Items.Where(q => q.IsSideDishFrom.HasValue).ToList())
            {
                ci.HashKey = ci.GetItemKey();
            }

            foreach (CartItem mainDish in this.Items.Where(q => !q.IsSideDishFrom.HasValue).ToList())
            {
                // Duplicate side dishes of this main dish are merged and removed before its key is
                // built, so the hash sees the combined entries.
                AggregateSideDishes(mainDish.SaleCounter);
                string keyConcat = mainDish.GetItemKey();
                // Ordering by Id makes the same set of side dishes produce the same key whatever
                // order they were entered in.
                foreach (CartItem ci in this.Items.Where(q => q.IsSideDishFrom == mainDish.SaleCounter).ToList().OrderBy(q => q.Id))
                {
                    keyConcat = keyConcat + ";{" + ci.HashKey + "}";
                }
                MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                byte[] bytes = System.Text.Encoding.Default.GetBytes(keyConcat);
                byte[] result = provider.ComputeHash(bytes);
                // The 16-byte MD5 digest becomes a hyphen-separated hex string of 47 characters,
                // which AggregateCartItems compares for equality.
                mainDish.HashKey = BitConverter.ToString(result);
            }


        }

        /// <summary>
        /// Compares side dishes of one main dish pairwise, skipping those with a saved total. A
        /// later entry with an equal HashKey adds its pieces to the earlier one and drops to zero;
        /// entries already at zero are skipped, so each is absorbed once. Keys A, B, A with pieces
        /// 1, 2, 3 leave A with 4 and B with 2.
        /// </summary>
        private void AggregateSideDishes(long SaleCounter)
        {
            List<CartItem> collSideDishes = this.Items.Where(q => q.IsSideDishFrom == SaleCounter && !q.HasSavedTotal).ToList();
            for (int i = 0; i < collSideDishes.Count; i++)
            {
                if (collSideDishes[i].Pieces != 0)
                {
                    for (int innerI = i + 1; innerI < collSideDishes.Count; innerI++)
                    {
                        if ((collSideDishes[i].HashKey == collSideDishes[innerI].HashKey))
                        {
                            collSideDishes[i].Pieces = collSideDishes[i].Pieces + collSideDishes[innerI].Pieces;
                            collSideDishes[innerI].Pieces = 0;
                        }
                    }
                }
            }
            // Removes every side dish of this main dish that has zero pieces, including
            // saved-total entries that were not part of the merge.
            collSideDishes = this.Items.Where(q => q.IsSideDishFrom == SaleCounter && q.Pieces == 0).ToList();
            for (int i = collSideDishes.Count() - 1; i >= 0; i--)
            {
                this.Items.Remove(collSideDishes[i]);
            }
        }

        public void AggregateCartItems()
        {
            CreateHashKeys();

            // Weighed items, open-table items, items with a saved total and the voucher product
            // are never merged.
            List<CartItem> collMainDish = this.Items.Where(q => !q.IsSideDishFrom.HasValue && !q.EnterWeight && !q.OpenTableId.HasValue && !q.HasSavedTotal && q.ID_Sell != GlobalVars.Setting.VoucherProductId).ToList();
            for (int i = 0; i < collMainDish.Count; i++)
            {
                if (collMainDish[i].Pieces != 0)
                {
                    for (int innerI = i + 1; innerI < collMainDish.Count; innerI++)
                    {
                        if ((collMainDish[i].HashKey == collMainDish[innerI].HashKey))
                        {
                            collMainDish[i].Pieces = collMainDish[i].Pieces + collMainDish[innerI].Pieces;
                            // The absorbed entry's side dishes are moved under the surviving main
                            // dish and merged there before its pieces are zeroed.
                            MoveSideDishes(collMainDish[innerI].SaleCounter, collMainDish[i].SaleCounter);
                            collMainDish[innerI].Pieces = 0;
                        }
                    }
                }
            }
            // Removes every main item with zero pieces, including ones excluded from merging
            // above.
            collMainDish = this.Items.Where(q => !q.IsSideDishFrom.HasValue && q.Pieces == 0).ToList();
            for (int i = collMainDish.Count() - 1; i >= 0; i--)
            {
                this.Items.Remove(collMainDish[i]);
            }

        }

        /// <summary>
        /// Both SaleCounter and IsSideDishFrom are set to the target, so IncreasePieces and
        /// SetCourse on the target also reach these side dishes; identical ones are then combined.
        /// </summary>
        public void MoveSideDishes(long SaleCounterFrom, long SaleCounterTo)
        {
            foreach (CartItem ci in this.Items.Where(q => q.IsSideDishFrom == SaleCounterFrom).ToList())
            {
                ci.SaleCounter = SaleCounterTo;
                ci.IsSideDishFrom = SaleCounterTo;
            }
            AggregateSideDishes(SaleCounterTo);
        }

        private void ItemsListChanged(object sender, ListChangedEventArgs e)
        {
        }

        /// <summary>
        /// GlobalVars.Action runs first. Every item sharing the SaleCounter, including side dishes
        /// moved there, gets the same change; a negative value lowers the pieces with no floor.
        /// </summary>
        public void IncreasePieces(long saleCounter, decimal pieces = 1m)
        {
            GlobalVars.Action();
            foreach (CartItem i in this._items.Where(q => q.SaleCounter == saleCounter))
            {
                i.Pieces = i.Pieces + pieces;
            }
        }

        /// <summary>
        /// Calls GlobalVars.Action first, like IncreasePieces, then sets the course on all items
        /// sharing the SaleCounter.
        /// </summary>
        public void SetCourse(long saleCounter, int courseNr)
        {
            GlobalVars.Action();
            foreach (CartItem i in this._items.Where(q => q.SaleCounter == saleCounter))
            {
                i.CourseNr = courseNr;
            }
        }


        public class ItemTotalById
        {
            public int Id { get; set; }
            public decimal Pieces { get; set; }
            public decimal Total { get; set; }
        }

        /// <summary>
        /// Groups items by Id. A weighed item counts only the sign of its pieces, so 0.75 counts 1
        /// and -0.5 counts -1, while Total sums the unrounded item totals.
        /// </summary>
        public List<ItemTotalById> GetItemTotalsById()
        {
            return this._items
                .GroupBy(_gitems => _gitems.Id)
                .Select(_itemGroup => new ItemTotalById { Id = _itemGroup.Key, Pieces = _itemGroup.Sum(s => (s.EnterWeight ? Math.Sign(s.Pieces) : s.Pieces)), Total = _itemGroup.Sum(s => s.Total) })
                .ToList();

        }

        /// <summary>
        /// Passes each item's tax rate and unrounded total to TaxList.AddTax, one call per item.
        /// </summary>
        public TaxList GetTaxList()
        {
            TaxList taxe = new TaxList();

            foreach (CartItem item in this.Items)
            {
                taxe.AddTax(new Tax(item.Tax, item.Total));
            }
            return taxe;
        }

        public void RemoveWeightProductionInfo()
        {
            foreach (CartItem ci in this.Items.Where(q => q.EnterWeight).ToList())
            {
                // For weighed items, keeps only the trimmed text after the last "]": "[1.25]
                // Extra" becomes "Extra". Text with no "]", or with its only "]" at index 0, is
                // left as it is.
                if (ci.ProductionInfo.LastIndexOf("]") > 0)
                {
                    ci.ProductionInfo = ci.ProductionInfo.Substring(ci.ProductionInfo.LastIndexOf("]") + 1).Trim();
                }
            }
        }

        public bool WeighedProductExists()
        {
            return this.Items.Where(q => q.EnterWeight).Count() > 0;
        }

        public void ResetUid(){
            this.Uid = Guid.NewGuid().ToString();
        }

        public BlueCodeReceipt GetBlueCodeReceipt(long InvoiceNumber, DateTime InvoiceDate, string TransactionId, string RKSV)
        {
            // Only carts with a payment whose CardType is "bluecode", ignoring case, get a
            // receipt; otherwise the result is null.
            if (this.Payments.Where(q => q.CardType.Equals("bluecode", StringComparison.OrdinalIgnoreCase)).Count() == 0)
                return null;

            BlueCodeReceipt bcr = new BlueCodeReceipt();
            BlueCodeReceipt.Receipt receipt = new BlueCodeReceipt.Receipt();
            bcr.AcquirerTxId = TransactionId;
            receipt.InvoiceNumber = InvoiceNumber.ToString();
            receipt.TransactionDateAndTime = InvoiceDate.ToUniversalTime(); ;
            // Amounts become cents by multiplying by 100 and casting to int, which truncates:
            // 12.345 becomes 1234.
            receipt.TotalAmount = new BlueCodeReceipt.Amount((int)(this.ItemTotal * 100));
            receipt.Items = new List<BlueCodeReceipt.Item>();
            receipt.Payments = new List<BlueCodeReceipt.Payment>();
            receipt.Taxes = new List<BlueCodeReceipt.Tax>();
            // The signature timestamps use InvoiceDate unconverted, while TransactionDateAndTime
            // above is converted to UTC.
            receipt.Signature = new BlueCodeReceipt.Signature()
            {
                QrCodeValue = RKSV,
                TseTimestampStart = InvoiceDate,
                TseTimestampEnd = InvoiceDate,
                TseFirstOrder = InvoiceDate
            };
            foreach (CartItem ci in this.Items)
            {
                receipt.Items.Add(new BlueCodeReceipt.Item()
                {
                    Description = ci.Description,
                    Ean = null,
                    ProductCategory = "",
                    Quantity = ci.Weight == null ? ci.Pieces : (decimal)(ci.Weight),
                    SingleAmount = new BlueCodeReceipt.Amount((int)(ci.GrossPrice * 100)),
                    TaxCategory = ci.Tax.ToString(),
                    TotalAmount = new BlueCodeReceipt.Amount((int)(ci.Total * 100))
                });
            }
            foreach (PaymentItem pi in this.Payments)
            {
                receipt.Payments.Add(new BlueCodeReceipt.Payment()
                {
                    AcquirerTxId = (pi.PaymentResult != null && pi.PaymentResult.TransactionId == TransactionId) ? TransactionId : null,
                    Paid = new BlueCodeReceipt.Amount((int)(pi.Amount * 100)),
                    Type = pi.Description
                });
            }
            foreach (Tax tax in this.GetTaxList().GetList())
            {
                receipt.Taxes.Add(new BlueCodeReceipt.Tax()
                {
                    Description = ((int)tax.TaxValue).ToString(),
                    Percentage = ((int)tax.TaxValue).ToString(),
                    ValueTax = new BlueCodeReceipt.Amount((int)(tax.TaxAmount * 100)),
                    ValueTotal = new BlueCodeReceipt.Amount((int)(tax.GrossAmount * 100)),
                });
            }
            bcr.ReceiptDocument = receipt;
            return bcr;
        }


    }

}
