/*
 * One line of a mandi transaction grid, bound to the view: it wraps a
 * TransactionMandiBodyListEntity and keeps text properties for the editable cells. Each setter
 * parses the text, writes the result into Item.Body, raises change notices for the values that
 * depend on it and fires OnUpdateQuantity so the owner can recompute its totals. A product can be
 * picked by id or through a party search dialog. Either way the product's name, commission and
 * packing are copied in and a price is fetched asynchronously, by price category, last sold price
 * or cost price depending on the transaction type. SumPrice, CommissionAmount and GSTPerItem are
 * computed on read from Item.Body, Item.Product and the text fields, so the text and Body values
 * must stay in step.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using DataLayer;
using Aldavel.Model;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Tables.Edit;
using Aldavel.Utility;
using Red_Inventory_Management.Notifications;
using Aldavel.ViewModel.Tables.Search;
using Aldavel.Views.Tables.Edit;

namespace Red_Inventory_Management.Model
{
    /// <summary>
    /// Most setters write straight into Item.Body, so Item must be assigned, with a non-null Body,
    /// before any editable property is set.
    /// </summary>
    public class BindableTransactionMandiBodyListEntity : Aldavel.Model.BindableTransactionBodyBaseListEntity
    {
        /// <summary>
        /// Set to true by OnEdit; nothing in this class reads it back.
        /// </summary>
        public bool _isEdit = false;
        #region Local Vars
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the same value as _transactionType, but the price and tax rules below read only
        /// the private field.
        /// </summary>
        public TransactionType TransactionType;
        /// <summary>
        /// Services passed in by the constructor: products are looked up for prices, partners for
        /// the search dialog, and transactions for last prices and the per-partner product list.
        /// </summary>
        IManagePartners _managePartner;
        IManageProducts _manageProducts;
        IManageTransactions _manageTransactions;
        #endregion

        #region Local Vars

        private ICommand _beforeSaveCommand;
        private TransactionType _transactionType;

        #region local vars

        /// <summary>
        /// The wrapped entity; its Body receives every parsed value and its Product supplies tax
        /// flags, GST slab and unit.
        /// </summary>
        private TransactionMandiBodyListEntity _item;
        private int _index;
        private string _packing;
        private string _gstTaxSlab;
        /// <summary>
        /// Text of the editable cells; the numeric copies live in Item.Body, and some getters read
        /// the Body value rather than these strings.
        /// </summary>
        private bool IsListOpened = false;
        public string _productName;
        public string _partyName;
        private int _selectionStart;
        private PriceCategoryEnum _priceCategory;
        private bool _useLastPrice = false;
        private string partnerId;
        private bool _isKeyboardBased;

        private ObservableCollection<CustomList<string, string>> _products;
        private string _hsnCode;
        public string _batchNumber;
        public string _productType;
        public string _expiryDate;
        private decimal _sumPrice;
        private string _netRate;
        private string _price;
        private string _quantity;
        private string _commission;
        private string _weight;
        /// <summary>
        /// Last value computed by the CommissionAmount getter, kept as a cache of that result.
        /// </summary>
        public decimal _commissionAmount;
        private string _discount;
        public bool _isBatchNumberReadOnly;
        public ICommand _deleteRowCommand;
        public bool _isExpiryDateReadOnly;
        private string _MRP;
        private string _CESS;
        public decimal _totalPrice;
        private bool _isFocusBachNumber;
        private bool _isReceiptNumberFocused;
        private ICommand _focusNextRowCommand;
        private bool _showcompanyname;
        private bool _showGST;
        private decimal _gstPerItem;
        #endregion

        #region Event
        public delegate void UpdateQuantityDlg();
        public delegate void DeleteRowDlg(BindableTransactionBodyBaseListEntity row);
        public delegate void LastPriceDlg(int productId, string productName);
        public delegate void SaveDelg();
        #endregion

        #endregion

        #region Event
        /// <summary>
        /// Raised after price, quantity, weight, discount, labour, net rate, discount type and
        /// display flags change, so the owning view model can refresh totals.
        /// </summary>
        public event UpdateQuantityDlg OnUpdateQuantity;
        /// <summary>
        /// Raised by DeleteRow with the row to remove; the owner does the actual removal.
        /// </summary>
        public event DeleteRowDlg OnDelete;
        /// <summary>
        /// Declared for a last-price lookup; this class never raises it.
        /// </summary>
        public event LastPriceDlg GetLastPriceDlg;
        public event SaveDelg OnSave;
        #endregion


        /// <summary>
        /// Kept private so every row is built with an entity and its services.
        /// </summary>
        private BindableTransactionMandiBodyListEntity()
        {

        }

        #region Constructor

        /// <summary>
        /// Item is assigned first because OnEdit's setters write into Item.Body; ShowGST is set
        /// last, and its OnUpdateQuantity call does nothing yet since no handler can be attached
        /// before the constructor returns.
        /// </summary>
        public BindableTransactionMandiBodyListEntity(TransactionMandiBodyListEntity item,
           IManagePartners managePartner, IManageProducts manageProducts, IManageTransactions manageTransactions,
           TransactionType transactionType, bool showGST = false)
        {
            TransactionType = transactionType;
            _managePartner = managePartner;
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            Item = item;

            // A body that already carries a partner name is treated as a saved row and its values
            // are loaded into the text properties.
            if (item.Body != null && !string.IsNullOrEmpty(item.Body.PartnerName))
            {
                OnEdit(item);
            }
            ShowGST = showGST;
            _transactionType = transactionType;
        }
        #endregion
        /// <summary>
        /// Copies Body values into the text properties; each setter parses the text and writes it
        /// back into Body, so the values round-trip, and Price and Discount come back formatted to
        /// two decimals.
        /// </summary>
        public void OnEdit(TransactionMandiBodyListEntity item)
        {
            _isEdit = true;
            if (!string.IsNullOrEmpty(item.Body.ProductName))
            {
                this.ProductName = item.Body.ProductName;
            }
            this.PartyName = item.Body.PartnerName;
            if (!string.IsNullOrEmpty(item.Body.Pack))
            {
                this.Packing = item.Body.Pack;
            }


            this.Price = Convert.ToString(item.Body.Price);
            this.CESS = Convert.ToString(item.Body.CESS);
            // Commission is only copied when positive, so a zero commission leaves the Commission
            // text unset for CommissionAmount.
            var com = item.Body.Commission;
            if (com > 0)
            {
                com = item.Body.Commission;
                Commission = com.ToString();
            }
            decimal quantity = item.Body.Quantity;
            Quantity = quantity.ToString();
            decimal weight = item.Body.Weight;
            Weight = weight.ToString();
            decimal dis = item.Body.Discount;
            Discount = dis.ToString();
            decimal netRate = item.Body.NetRate;
            NetRate = netRate.ToString();
            // A zero MRP leaves the MRP text empty instead of showing a zero.
            if (item.Body.MRP != 0)
            {
                this.MRP = Convert.ToString(item.Body.MRP);
            }
        }

        #region properties

        #region Command

        /// <summary>
        /// A new command is built on every read; its action, BeforeSaveAction, has an empty body.
        /// </summary>
        public ICommand BeforeSaveCommand
        {
            get
            {
                return _beforeSaveCommand = new RelayCommand(param =>
                {
                    BeforeSaveAction();
                   
                });
            }
        }
        #endregion

        /// <summary>
        /// Reads through Item.Product, so this throws a NullReferenceException when the row has no
        /// product attached.
        /// </summary>
        public string Unit
        {
            get { return this.Item.Product.Unit; }
        }

        #region Command Method

        void BeforeSaveAction()
        {

        }

        #endregion
        public TransactionMandiBodyListEntity Item
        {
            get { return _item; }
            set
            {
                SetProperty(ref _item, value, "Item");
            }
        }
        public int Index { get => _index; set => SetProperty(ref _index, value, "Index"); }
        /// <summary>
        /// Keeps the cell text and Body.Pack identical; AssignProduct fills it with the normalised
        /// packing from GetPacking.
        /// </summary>
        public string Packing
        {
            get
            {
                return _packing;
            }
            set
            {
                SetProperty(ref _packing, value, "Packing");
                this.Item.Body.Pack = value;
            }
        }

        public void ActionBeforeSave()
        {
        }
        public string GSTTaxSlab
        {
            get => _gstTaxSlab; set
            {
                SetProperty(ref _gstTaxSlab, value, "GSTTaxSlab");
            }
        }



        /// <summary>
        /// Writes through to Body.ProductName so the saved row carries the name shown in the cell.
        /// </summary>
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                SetProperty(ref _productName, value, "ProductName");
                this.Item.Body.ProductName = _productName;
            }
        }
        /// <summary>
        /// Writes through to Body.PartnerName; OpenPartyList skips the dialog whenever this is
        /// already filled.
        /// </summary>
        public string PartyName
        {
            get
            {
                return _partyName;
            }
            set
            {
                SetProperty(ref _partyName, value, "PartyName");
                this.Item.Body.PartnerName = _partyName;
            }
        }

        #region Open Party List

        /// <summary>
        /// Retreive SearchViewModel to initialize SearchWindow for searching
        /// list of Party and retrieving the selected Party
        /// </summary>
        public void OpenPartyList(object obj)
        {
            // The whole flow is wrapped so any failure, such as a missing product, is logged
            // instead of thrown into the view.
            try
            {
                // A missing or empty product id only shows a notice; execution continues, and the
                // selection branch below then skips filling the row.
                if (obj == null) { NotificationProvider.Info("Product", "Please select product to get prodcut information."); }
                string productId = Convert.ToString(obj);
                if(string.IsNullOrEmpty(productId)) { NotificationProvider.Info("Product", "Please select product to get prodcut information.");  }
                // A row that already has a party never reopens the dialog, so an existing
                // selection is not overwritten.
                if (!string.IsNullOrEmpty(PartyName)) return;
               
                PartySearchViewModel viewmodel = new PartySearchViewModel(_transactionType, _manageProducts,_managePartner);
                SearchableItemWindow searchWindow = new SearchableItemWindow { DataContext = viewmodel };
                CommonAldavel.TopMostWindow(searchWindow, null);
                // ShowDialog blocks until the search window closes, so SelectedItem is read only
                // after the user has chosen or cancelled.
                searchWindow.ShowDialog();

                if (viewmodel.SelectedItem != null && !string.IsNullOrEmpty(productId))
                {
                    // The product is loaded from the id passed in, not from the row's current
                    // product.
                    var prod = _manageProducts.GetProductById(productId).FirstOrDefault();
                    PartyName = viewmodel.SelectedItem.Name;
                    ProductName = prod.Name;
                    Commission = prod.Commission.ToString();
                    Item.Body.ProductId = prod.Id;
                    Item.Body.PartnerId = viewmodel.SelectedItem.Id;
                    // Setting PartnerId refreshes the keyboard product list for the chosen
                    // partner.
                    this.PartnerId = viewmodel.SelectedItem.Id;
                        // The price arrives after the task completes and is written as two-decimal
                        // text; errors are dropped, so a failed lookup leaves Price unchanged.
                        Aldavel.Utility.TaskExtensions.FireAndForget(GetPrice(ProductProvider.ConvertToProduct(prod)), lastPricReturn => { Price = Convert.ToString(lastPricReturn.Price.ToString("f2")); }, error => { });

                }

            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-NewItem", ex);
            }
        }
        #endregion
        /// <summary>
        /// Returns a dash plus at most the first five characters of the supplier name; "Supplier"
        /// gives "-Suppl", "ABC" gives "-ABC", and an empty name gives an empty string.
        /// </summary>
        private string GetSupplierNameInitial(ProductListEntity productListEntity)
        {
            if (!string.IsNullOrEmpty(productListEntity.SupplierName))
            {
                if (productListEntity.SupplierName.Length > 5)
                    return "-" + productListEntity.SupplierName.Substring(0, 5);
                else
                    return "-" + productListEntity.SupplierName;
            }
            return "";
        }
        /// <summary>
        /// Accepts an empty date, or text of six or seven characters split on '/' as month then
        /// year; on success it sets Body.ExpiryDate to the last day of that month, for example day
        /// 29 for month 2 of a leap year.
        /// </summary>
        private bool IsDateValid(string date)
        {
            try
            {
                if (string.IsNullOrEmpty(date)) return true;

                if (date != null && date.Length >= 6 && date.Length < 8)
                {
                    var dateSplit = date.Split('/');
                    var month = Convert.ToInt32(dateSplit[0]);
                    var year = Convert.ToInt32(dateSplit[1]);

                    // A zero month or year still counts as valid but leaves Body.ExpiryDate
                    // untouched.
                    if (month > 0 && year > 0)
                    {
                        var lastDay = DateTime.DaysInMonth(year, month);

                        Item.Body.ExpiryDate = new DateTime(year, month, lastDay);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Runs FormatDate to add the month separator; parse failures from the split are logged,
        /// not thrown.
        /// </summary>
        private void FormatDateMMyyyy()
        {
            try
            {
                FormatDate(_expiryDate);
                if (_expiryDate != null && _expiryDate.Length >= 6)
                {
                    var dateSplit = _expiryDate.Split('/');
                    var month = Convert.ToInt32(dateSplit[0]);
                    var year = Convert.ToInt32(dateSplit[1]);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + " - EditProductMedicalViewModel FormatDateMMyyyy");
            }
        }

        public int SelectionStart { get => _selectionStart; set => SetProperty(ref _selectionStart, value, "SelectionStart"); }

        /// <summary>
        /// Once exactly two characters have been typed, for example "03", a slash is appended to
        /// give "03/"; assigning ExpiryDate also re-runs the Body conversion.
        /// </summary>
        private void FormatDate(object obj)
        {
            if (_expiryDate != null && _expiryDate.Length == 2 && !ExpiryDate.EndsWith("/"))
            {
                ExpiryDate += "/";
            }
        }
        /// <summary>
        /// Normalises packing text to the "count*size" form; text that already contains '*' is
        /// returned as is, and an empty value gives an empty string.
        /// </summary>
        private static string GetPacking(string pack)
        {
            try
            {
                if (!string.IsNullOrEmpty(pack))
                {
                    if (!pack.Contains("*"))
                    {
                        decimal d;
                        // A plain number gets a "1*" prefix: "10" gives "1*10", "10.0" gives
                        // "1*10" because the fraction is zero, and "10.5" gives "1*10.5".
                        if (decimal.TryParse(pack, out d))
                        {
                            var splittedPacking = pack.Split('.');
                            if (splittedPacking.Length == 2)
                            {
                                var decimalValue = splittedPacking[1];
                                int decimalDigitsValue = 0;
                                if (int.TryParse(decimalValue, out decimalDigitsValue))
                                {
                                    if (decimalDigitsValue == 0)
                                    {
                                        int intValue = (int)d;
                                        return "1*" + System.Math.Truncate((decimal)intValue);
                                    }
                                    return "1*" + pack;
                                }
                                // Reached when the fraction does not fit in an int, for example
                                // "1.99999999999", in which case only the whole part is kept:
                                // "1*1".
                                return "1*" + pack.Split('.')[0];
                            }
                            return "1*" + pack;
                        }
                        // Non-numeric text is still prefixed, so "abc" becomes "1*abc".
                        return "1*" + pack;
                    }
                    return pack;
                }
                return "";
            }
            catch (Exception ex)
            {
                return "1*" + pack;
            }
        }
        /// <summary>
        /// Changing the category re-prices the row with IsFromCategory set, so for sales the
        /// category price replaces any price already entered; failures are ignored.
        /// </summary>
        public PriceCategoryEnum PriceCategory
        {
            get => _priceCategory;
            set
            {
                SetProperty(ref _priceCategory, value, "PriceCategory");
                Aldavel.Utility.TaskExtensions.FireAndForget(GetPrice(true), resut =>
                {
                    this.Price = Convert.ToString(resut.Price.ToString("f2"));
                }, error => { });
            }
        }
        #region to get last price
        /// <summary>
        /// Looks up the row's product by its id; a row with no product keeps its current price.
        /// </summary>
        async Task<LastPriceReturn> GetPrice(bool IsFromCategory = false)
        {
            // IsFromCategory is passed through unchanged to the product-based overload, which
            // holds the actual pricing rules.
            List<ProductListEntity> products = string.IsNullOrEmpty(Item.Body.ProductId) ? null : await _manageProducts.GetProductByIdAsync(Item.Body.ProductId);
            var product = products?.FirstOrDefault();
            if (product == null) return new LastPriceReturn { Price = Item.Body.Price };
            return await GetPrice(ProductProvider.ConvertToProduct(product), IsFromCategory);
        }

        /// <summary>
        /// Read by GetPrice to choose the last sold price over the category price; it raises no
        /// change notice.
        /// </summary>
        public bool UseLastPrice { get => _useLastPrice; set => _useLastPrice = value; }
        #endregion
        /// <summary>
        /// Every assignment, even of the same id, reloads the product list through FillProducts.
        /// </summary>
        public string PartnerId
        {
            get => partnerId; set
            {
                this.partnerId = value; FillProducts();
            }
        }
        /// <summary>
        /// Switching keyboard mode on loads the partner's products; switching it off leaves the
        /// current list as it is.
        /// </summary>
        public bool IsKeyboardBased { get => _isKeyboardBased; set { SetProperty(ref _isKeyboardBased, value, "IsKeyboardBased"); FillProducts(); } }
        public ObservableCollection<CustomList<string, string>> Products
        {
            get => _products; set => SetProperty(ref _products, value, "Products");
        }

        /// <summary>
        /// The list is always replaced by a new collection so bindings see a single change; with no
        /// partner the list is empty.
        /// </summary>
        private void FillProducts()
        {
            if (this.IsKeyboardBased)
            {
                List<CustomList<string, string>> products;
                if (!string.IsNullOrEmpty(this.PartnerId))
                {
                    products = _manageTransactions.GetProductsByPartner(this.PartnerId)
                    .Select(p => new CustomList<string, string>() { DisplayName = p.Name, Value = p.Id }).ToList();
                }
                else
                {
                    products = new List<CustomList<string, string>>();
                }

                Products = new ObservableCollection<CustomList<string, string>>(products);
            }
        }
        /// <summary>
        /// Null and the current id are ignored; otherwise AssignProduct is started without
        /// awaiting, so this notice goes out before the product lookup finishes and Body.ProductId
        /// is updated later.
        /// </summary>
        public string SelectedProductId
        {
            get => this.Item?.Body?.ProductId;
            set
            {
                if (value != this.Item?.Body?.ProductId && value != null)
                {
                    AssignProduct(value);

                    RaisePropertyChanged(nameof(SelectedProductId));
                }
            }
        }
        #region to Assign Product
        /// <summary>
        /// Loads the product, copies its name, commission (only when positive) and id, prices it
        /// through GetPrice without category forcing, then sets packing when the product has one;
        /// an empty id or an unknown product leaves the row unchanged.
        /// </summary>
        public async Task AssignProduct(string productId)
        {
            if (string.IsNullOrEmpty(productId)) return;
            List<ProductListEntity> products = await _manageProducts.GetProductByIdAsync(productId);
            var product = products.FirstOrDefault();
            if (product == null) return;
            ProductName = product.Name;
            if (product.Commission > 0)
                Commission = product.Commission.ToString();
            Item.Body.ProductId = product.Id;
            var Product = ProductProvider.ConvertToProduct(product);
            var lastPricReturn = await GetPrice(Product);
            Price = Convert.ToString(lastPricReturn.Price.ToString("f2"));
            
            if (!string.IsNullOrEmpty(product.Pack))
                Packing = GetPacking(product.Pack);
        }

        #endregion
        #region to get last price
        /// <summary>
        /// For Sale and SaleOrder, a positive entered price is kept unless the call comes from a
        /// category change, the category price is used when last price is off, and otherwise the
        /// partner's last sold price is used, falling back to the category price when it is not
        /// positive; Purchase keeps a positive entered price or uses the cost price; any other type
        /// gives 0.
        /// </summary>
        async Task<LastPriceReturn> GetPrice(ProductEntity product, bool IsFromCategory = false)
        {
            var price = 0m;
            string batchNumber = "";
            decimal discount = 0m;
            if (_transactionType == TransactionType.Sale || _transactionType == TransactionType.SaleOrder)
            {
                if (Item.Body.Price > 0 && !IsFromCategory)
                {
                    price = Item.Body.Price;
                }
                else if (!_useLastPrice)
                {
                    // Example: a sale row with Body.Price 0 and category PriceB takes the
                    // product's SellPriceB.
                    price = GetPriceByCategory(product, price);
                }
                else
                {
                    LastPrice lastPrice = new LastPrice(_manageTransactions);
                    var lastPricReturn = await lastPrice.GetLastPrice(product.Id, product.Name, partnerId, "");
                    // Batch number and discount are only filled on the last-price path; the other
                    // paths return an empty batch and a zero discount.
                    batchNumber = lastPricReturn.BatchNumber;
                    discount = lastPricReturn.Discount;
                    if (lastPricReturn.Price > 0)
                    {
                        price = lastPricReturn.Price;
                        NotificationProvider.Info("Last Price", "Last sold price used instead of current price.");
                    }
                    else
                    {
                        price = GetPriceByCategory(product, price);
                    }
                }
            }
            else if (_transactionType == TransactionType.Purchase)
            {
                if (Item.Body.Price > 0)
                    price = Item.Body.Price;
                else
                    price = product.CostPrice;
            }

            return new LastPriceReturn { Price = price, Discount = discount, BatchNumber = batchNumber };
        }
        /// <summary>
        /// Picks SellPriceA, B or C by the current category; any other category returns the price
        /// passed in, which is 0 from GetPrice.
        /// </summary>
        private decimal GetPriceByCategory(ProductEntity product, decimal price)
        {
            if (_priceCategory == PriceCategoryEnum.PriceA)
                price = product.SellPriceA;
            else if (_priceCategory == PriceCategoryEnum.PriceB)
                price = product.SellPriceB;
            else if (_priceCategory == PriceCategoryEnum.PriceC)
                price = product.SellPriceC;
            return price;
        }
        #endregion
        #region Command Method
        /// <summary>
        /// Writes through to Body.HSNCode after the backing field changes.
        /// </summary>
        public string HSNCode
        {
            get
            {
                return _hsnCode;
            }
            set
            {
                SetProperty(ref _hsnCode, value, "HSNCode");
                this.Item.Body.HSNCode = this.HSNCode;
            }
        }

        public string BatchNumber
        {
            get
            {
                return _batchNumber;
            }
            set
            {
                SetProperty(ref _batchNumber, value, "BatchNumber");
                this.Item.Body.BatchNumber = value;
            }
        }
        /// <summary>
        /// Only kept for display; unlike its neighbours it is not copied into Body.
        /// </summary>
        public string ProductType
        {
            get
            {
                return _productType;
            }
            set
            {
                SetProperty(ref _productType, value, "ProductType");

            }
        }
        /// <summary>
        /// Each assignment re-converts the month/year text with CommonFunc.ConvertMMYYYYtoDate and
        /// stores the result in Body.ExpiryDate.
        /// </summary>
        public string ExpiryDate
        {
            get
            {
                return _expiryDate;
            }
            set
            {
                SetProperty(ref _expiryDate, value, "ExpiryDate");
                this.Item.Body.ExpiryDate = CommonFunc.ConvertMMYYYYtoDate(value);
            }
        }
        /// <summary>
        /// A net rate entered by the user overrides the computed sum: with NetRate "125.50" this
        /// returns 125.50 whatever the price, quantity or commission; empty, "0" or "0.0" fall back
        /// to GetSumPrice.
        /// </summary>
        public decimal SumPrice
        {
            get
            {
                if (this._netRate == "0" || this._netRate == "0.0" || string.IsNullOrEmpty(this._netRate))
                {
                    return GetSumPrice();
                }
                else
                {
                    decimal netRate;
                    if (!CommonFunc.IsValidDecimal(this._netRate, out netRate)) return 0;
                    
                    return Convert.ToDecimal(this._netRate);
                }

            }
        }

        /// <summary>
        /// Invalid text shows an error and returns before anything is stored, so the previous net
        /// rate stays in place.
        /// </summary>
        public string NetRate
        {
            get
            {
                return _netRate;
            }
            set
            {
                decimal number;
                var isValidNumber = CommonFunc.IsValidDecimal(value, out number);
                if (!isValidNumber)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Enter valid decimal value for NetRate.");
                    return;
                }
                SetProperty(ref _netRate, value, "NetRate");
                RaisePropertyChanged("SumPrice");
                Item.Body.NetRate = number;
                // Script to determine Changed values before saving
                OnUpdateQuantity?.Invoke();
            }
        }
        /// <summary>
        /// Without tax in the price, price times quantity (or weight) is used; with tax included
        /// and GST shown, the tax is backed out, so 118 with an 18 percent slab gives 100.00;
        /// commission and labour are then added.
        /// </summary>
        private Decimal GetSumPrice()
        {
            if (Item.Body == null) return 0;
            // The zero check reads Body.Quantity and Body.Weight, and the tax-included branch
            // multiplies by the quantity, falling back to the weight when there is none.
            if ((this.Item.Body.Price == 0) || IsQuantityEqualToZero()) return 0;

            decimal Result;
            if (IsTaxIncludeInPrice())
            {
                decimal price = 0;
                price = this.Item.Body.Price * GetQuantity();
                if (_showGST)
                {
                    // The slab's enum description is parsed as the percentage rate.
                    decimal gstTaxSlab = Convert.ToDecimal(CommonFunc.GetEnumDescription(this.Item.Product.GSTTaxSlab));
                    Result = (price / (100 + gstTaxSlab)) * 100;
                    Result = Math.Round(Result, 2);
                }
                else
                {
                    Result = price;
                }
            }
            else
            {
                Result = GetNetPrice();
            }
            // Example: price 50, quantity "4", commission "2" and labour "10" give 200 + 4 + 10 =
            // 214.00.
            Result = Result + this.CommissionAmount + Convert.ToDecimal(this.Labour);
            return Math.Round(Result, 2);
        }

        /// <summary>
        /// Reads the quantity and weight cell texts rather than Body; a positive quantity
        /// multiplies the price, otherwise the parsed weight does.
        /// </summary>
        private decimal GetNetPrice()
        {
            decimal Result;
            decimal quantity;
            CommonFunc.IsValidDecimal(this._quantity, out quantity);
            if (quantity > 0)
            {
                Result = this.Item.Body.Price * Convert.ToDecimal(this._quantity);
            }
            else
            {
                decimal Weight;
                CommonFunc.IsValidDecimal(this._weight, out Weight);
                Result = this.Item.Body.Price * Weight;
            }

            return Result;
        }

        /// <summary>
        /// A row counts as empty only when both quantity and weight are zero, so a weight-only row
        /// still gets a sum.
        /// </summary>
        private bool IsQuantityEqualToZero()
        {
            return (this.Item.Body.Quantity == 0 && this.Item.Body.Weight == 0);
        }
        /// <summary>
        /// Example: a net price of 200 with a 5 percent discount gives 200 - 10 = 190.
        /// </summary>
        private decimal GetPriceAfterDoscount(decimal netPrice)
        {
            var disAmount = GetDiscountAmount(netPrice);
            return netPrice - disAmount;
        }
        /// <summary>
        /// Only percentage discounts are applied; any other discount type yields no deduction.
        /// </summary>
        public decimal GetDiscountAmount(decimal netPrice)
        {
            decimal Result = 0;

            if (this.Item.Body.DiscountType == DiscountTypeEnum.Percentage)
            {
                Result = netPrice * this.Item.Body.Discount / 100;
            }

            return Result;
        }
        /// <summary>
        /// A null commission counts as zero; 200 at a commission of 2 gives 4.
        /// </summary>
        public decimal GetCommissionAmount(decimal netPrice)
        {
            return netPrice * (this.Item.Body.Commission ?? 0) / 100;
        }

        public decimal GetLabourAmount()
        {
            return this.Item.Body.Labour;
        }
        /// <summary>
        /// Invalid text only raises an alert and the parsed number is still stored; valid text is
        /// reformatted, so "12.5" becomes "12.50" in the cell.
        /// </summary>
        public string Price
        {
            get
            {
                return _price;
            }
            set
            {
                decimal number;
                var isValidNumber = CommonFunc.IsValidDecimal(value, out number);
                if (!isValidNumber)
                {
                    NotificationProvider.Alert("Price", "Please enter valid rate for " + this._productName + ".");
                }
                value = number.ToString("f2");
                SetProperty(ref _price, value, "Price");
                this.Item.Body.Price = number;
                // Every figure that depends on price is re-announced so the grid refreshes its
                // totals.
                RaisePropertyChanged("SumPrice");
                RaisePropertyChanged("NetRate");
                RaisePropertyChanged("GSTPerItem");
                RaisePropertyChanged("CommissionAmount");
                RaisePropertyChanged("Total");

                // Script to determine Changed values before saving
                OnUpdateQuantity?.Invoke();
            }
        }
        /// <summary>
        /// The raw text is kept as typed, while Body.Quantity gets the parsed number; GetNetPrice
        /// and GetGSTPerItem read the text.
        /// </summary>
        public string Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                decimal number;
                var isValidNumber = CommonFunc.IsValidDecimal(value, out number);
                if (!isValidNumber)
                {
                    NotificationProvider.Alert("Quantity", "Please enter valid quantity for " + this._productName + ".");
                }
                SetProperty(ref _quantity, value, "Quantity");

                this.Item.Body.Quantity = number;
                RaisePropertyChanged("SumPrice");
                RaisePropertyChanged("GSTPerItem");
                RaisePropertyChanged("NetRate");
                RaisePropertyChanged("CommissionAmount");
                // Script to determine Changed values before saving
                OnUpdateQuantity?.Invoke();
            }
        }
        /// <summary>
        /// Passes straight through to Body.Free without any change notice.
        /// </summary>
        public decimal Free
        {
            get { return this.Item.Body.Free; }
            set { this.Item.Body.Free = value; }
        }
        /// <summary>
        /// Text that is not a valid number stores a zero labour; both paths refresh SumPrice and
        /// notify the owner.
        /// </summary>
        public string Labour
        {
            get { return Convert.ToString(this.Item.Body.Labour); }
            set
            {
                decimal _Labour;
                if (CommonFunc.IsValidDecimal(value, out _Labour))
                {
                    this.Item.Body.Labour = _Labour;
                    RaisePropertyChanged("SumPrice");
                    // Script to determine Changed values before saving
                    OnUpdateQuantity?.Invoke();
                }
                else
                {
                    this.Item.Body.Labour = 0;
                    RaisePropertyChanged("SumPrice");
                    // Script to determine Changed values before saving
                    OnUpdateQuantity?.Invoke();
                }
            }
        }

        /// <summary>
        /// Gross value only: price times quantity, or times weight when there is no quantity, with
        /// no discount, commission, labour or tax.
        /// </summary>
        public decimal Total
        {
            get
            {
                if (this.Item.Body.Quantity > 0)
                {
                    return this.Item.Body.Price * GetQuantity();
                }
                else
                {
                    return this.Item.Body.Price * this.Item.Body.Weight;
                }
            }
        }

        /// <summary>
        /// Quantity takes precedence when positive; for example quantity 0 and weight 12.5 returns
        /// 12.5.
        /// </summary>
        private decimal GetQuantity()
        {
            if (this.Item.Body.Quantity > 0)
            {
                return this.Item.Body.Quantity;
            }
            else
            {
                return this.Item.Body.Weight;
            }
        }

        /// <summary>
        /// The getter shows Body.Commission, which prints as an empty string when null, while
        /// CommissionAmount reads the separate _commission text set here.
        /// </summary>
        public string Commission
        {
            get
            {
                return this.Item.Body.Commission.ToString();
            }
            set
            {
                decimal _Commission;
                if (!CommonFunc.IsValidDecimal(value, out _Commission))
                {
                    NotificationProvider.Alert("Weight", "Please enter valid commission for " + this._productName + ".");
                }
                this.Item.Body.Commission = _Commission;
                SetProperty(ref _commission, value, "Commission");
                RaisePropertyChanged("SumPrice");
                RaisePropertyChanged("CommissionAmount");
            }
        }

        /// <summary>
        /// The getter shows the Body value, so invalid text typed into the cell is replaced by the
        /// parsed number on the next read.
        /// </summary>
        public string Weight
        {
            get
            {
                return this.Item.Body.Weight.ToString();
            }
            set
            {
                decimal weight;
                if (!CommonFunc.IsValidDecimal(value, out weight))
                {
                    NotificationProvider.Alert("Weight", "Please enter valid weight for " + this._productName + ".");
                }
                SetProperty(ref _weight, value, "Weight");
                this.Item.Body.Weight = weight;
                SetProperty(ref _weight, value, "Weight");
                RaisePropertyChanged("SumPrice");
                RaisePropertyChanged("GSTPerItem");
                RaisePropertyChanged("NetRate");
                RaisePropertyChanged("CommissionAmount");
                // Script to determine Changed values before saving
                OnUpdateQuantity?.Invoke();
            }
        }

        /// <summary>
        /// Computed only while no net rate is set: GetNetPrice, before discount, times the
        /// commission percentage, rounded to two places; for example 200 at "2" gives 4.00.
        /// </summary>
        public decimal CommissionAmount
        {
            get
            {
                decimal Commission;
                decimal commissionAmount = 0;
                if (NetRate == "0.0" || NetRate == "0" || string.IsNullOrEmpty(NetRate))
                {
                    if (CommonFunc.IsValidDecimal(this._commission, out Commission))
                    {
                        commissionAmount = Math.Round((GetNetPrice() * Commission / 100), 2);
                        this._commissionAmount = commissionAmount;
                        return this._commissionAmount;
                    }
                    // Commission text that is not a valid number yields no commission amount.
                    return 0;
                }
                return 0;
            }
        }

        /// <summary>
        /// Rejects non-numeric text and values above 100, leaving the old discount; accepted values
        /// are stored as two-decimal text and parsed back into Body.Discount.
        /// </summary>
        public string Discount
        {
            get
            {
                return _discount;
            }
            set
            {
                decimal number = 0;
                if (!CommonFunc.IsValidDecimal(value, out number))
                {
                    NotificationProvider.Alert("Discount", "Please enter vaild decimal value.");
                    return;
                }
                if (Convert.ToDecimal(value) > 100)
                {
                    NotificationProvider.Alert("Discount", "Discount can not be greater than 100%.");
                    return;
                }
                Decimal net = 0;
                value = number.ToString("f2");
                SetProperty(ref _discount, value, "Discount");
                Decimal.TryParse(_discount, out net);
                this.Item.Body.Discount = net;
                RaisePropertyChanged("SumPrice");
                RaisePropertyChanged("GSTPerItem");
                RaisePropertyChanged("NetRate");
                //Script to determine Changed values before saving
                OnUpdateQuantity?.Invoke();
            }
        }

        public bool IsBatchNumberReadOnly
        {
            get => _isBatchNumberReadOnly;
            set
            {
                SetProperty(ref _isBatchNumberReadOnly, value, "IsBatchNumberReadOnly"); ;
            }
        }

        /// <summary>
        /// Created once and cached; it is always executable and expects the row itself as its
        /// parameter.
        /// </summary>
        public ICommand DeleteRowCommand
        {
            get
            {
                if (this._deleteRowCommand == null)
                {
                    this._deleteRowCommand = new RelayCommand(
                        DeleteRow,
                        s => { return true; }
                    );
                }

                return this._deleteRowCommand;
            }
        }
        /// <summary>
        /// Parameters of any other type are ignored, so nothing is raised.
        /// </summary>
        private void DeleteRow(object obj)
        {
            if (obj is BindableTransactionMandiBodyListEntity)
            {
                BindableTransactionMandiBodyListEntity row = obj as BindableTransactionMandiBodyListEntity;
                if (row != null)
                    OnDelete?.Invoke(row);
            }
        }
        public bool IsExpiryDateReadOnly { get => _isExpiryDateReadOnly; set { SetProperty(ref _isExpiryDateReadOnly, value, "IsExpiryDateReadOnly"); } }
        /// <summary>
        /// The text must name a DiscountTypeEnum member exactly; Enum.Parse throws
        /// ArgumentException for anything else.
        /// </summary>
        public string DiscountType
        {
            get
            {
                return this.Item.Body.DiscountType.ToString();
            }
            set
            {
                this.Item.Body.DiscountType = (DiscountTypeEnum)Enum.Parse(typeof(DiscountTypeEnum), value);
                RaisePropertyChanged("DiscountType");
                RaisePropertyChanged("SumPrice");
                RaisePropertyChanged("NetRate");
                // Script to determine Changed values before saving
                OnUpdateQuantity?.Invoke();
            }
        }
        /// <summary>
        /// Invalid text is rejected with an alert; valid text is stored as two decimals and copied
        /// into Body.MRP.
        /// </summary>
        public string MRP
        {
            get => _MRP; set
            {
                decimal number;
                var isValidNumber = CommonFunc.IsValidDecimal(value, out number);
                if (!isValidNumber)
                {
                    NotificationProvider.Alert("MRP", "Please enter valid MRP for " + this._productName + ".");
                    return;
                }
                value = number.ToString("f2");
                SetProperty(ref _MRP, value, "MRP");
                this.Item.Body.MRP = number;

            }
        }
        /// <summary>
        /// Same parse, format and write-through pattern as MRP, writing to Body.CESS.
        /// </summary>
        public string CESS
        {
            get => _CESS; set
            {
                decimal number;
                var isValidNumber = CommonFunc.IsValidDecimal(value, out number);
                if (!isValidNumber)
                {
                    NotificationProvider.Alert("MRP", "Please enter valid MRP for " + this._productName + ".");
                    return;
                }
                value = number.ToString("f2");
                SetProperty(ref _CESS, value, "CESS");
                this.Item.Body.CESS = number;

            }
        }

        /// <summary>
        /// Returns the public _totalPrice field as it stands; no code in this class assigns it.
        /// </summary>
        public decimal TotalPrice { get => _totalPrice; }
        private void GetTotalPrice()
        {
        }

        public bool IsFocusBachNumber { get => _isFocusBachNumber; set => SetProperty(ref _isFocusBachNumber, value, "IsFocusBachNumber"); }

        /// <summary>
        /// Focus changes also re-announce MRP so the bound cell re-reads its value.
        /// </summary>
        public bool IsReceiptNumberFocused
        {
            get
            {
                return _isReceiptNumberFocused;
            }
            set
            {
                this.SetProperty(ref _isReceiptNumberFocused, value, "IsReceiptNumberFocused");
                this.RaisePropertyChanged("MRP");
            }
        }
        #region Command

        /// <summary>
        /// A new command is built on every read; running it increments Index, which raises its
        /// change notice.
        /// </summary>
        public ICommand FocusNextRowCommand
        {
            get
            {
                return _focusNextRowCommand = new RelayCommand(param =>
                {
                    FocusNextRowInGrid();
                });
            }
        }
        #endregion
        private void FocusNextRowInGrid()
        {
            this.Index++;
        }

        /// <summary>
        /// No change notice is raised for the flag itself; only the owner is told to refresh.
        /// </summary>
        public bool Showcompanyname
        {
            get => _showcompanyname;
            set
            {
                _showcompanyname = value;
                OnUpdateQuantity?.Invoke();
            }
        }
        /// <summary>
        /// Toggling GST changes SumPrice and GSTPerItem, because tax is backed out of the price
        /// only when it is shown.
        /// </summary>
        public bool ShowGST
        {
            get => _showGST;
            set
            {
                this._showGST = value;
                RaisePropertyChanged("SumPrice");
                RaisePropertyChanged("GSTPerItem");
                RaisePropertyChanged("NetRate");
                // Script to determine Changed values before saving
                OnUpdateQuantity?.Invoke();
            }
        }
        /// <summary>
        /// Computed on every read; Price, Quantity, Weight, Discount and ShowGST raise its change
        /// notice.
        /// </summary>
        public decimal GSTPerItem
        {
            get => GetGSTPerItem();
        }
        #region Tax related methods
        /// <summary>
        /// Sale and SaleOrder rows follow the product's sell-price tax flag and every other type
        /// follows its cost-price flag; with no product, tax is never treated as included.
        /// </summary>
        private bool IsTaxIncludeInPrice(TransactionMandiBodyListEntity item)
        {
            if (item.Product != null)
            {
                if (_transactionType == TransactionType.Sale
                    || _transactionType == TransactionType.SaleOrder)
                {
                    return item.Product.IsTaxIncludedInSellPrice;
                }
                return item.Product.IsTaxIncludedInCostPrice;
            }
            return false;
        }
        /// <summary>
        /// With tax in the price, the amount comes from CommonFunc.GetGSTAmount using the quantity
        /// text; otherwise the slab rate is applied to SumPrice after discount, so 200 with 5
        /// percent off and an 18 slab gives 190 * 18 / 100 = 34.2; with GST hidden it is 0.
        /// </summary>
        private decimal GetGSTPerItem()
        {
            if (IsTaxIncludeInPrice())
            {
                if (ShowGST)
                {
                    return CommonFunc.GetGSTAmount(this.Item.Body.Price, Convert.ToDecimal(this._quantity),
                        this.Item.Body.Discount, this.Item.Body.DiscountType, this.Item.Product.GSTTaxSlab);
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                if (ShowGST)
                {
                    var taxSlab = Convert.ToDecimal(CommonFunc.GetEnumDescription(this.Item.Product.GSTTaxSlab));
                    return (GetPriceAfterDoscount(this.SumPrice) * taxSlab / 100);
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Same rule as the overload above, applied to this row's Item.
        /// </summary>
        private bool IsTaxIncludeInPrice()
        {
            if (this.Item.Product != null)
            {
                if (_transactionType == TransactionType.Sale
                    || _transactionType == TransactionType.SaleOrder)
                {
                    return this.Item.Product.IsTaxIncludedInSellPrice;
                }
                else
                {
                    return this.Item.Product.IsTaxIncludedInCostPrice;
                }
            }
            return false;
        }

        #endregion
        #endregion
        #endregion

    }
}
