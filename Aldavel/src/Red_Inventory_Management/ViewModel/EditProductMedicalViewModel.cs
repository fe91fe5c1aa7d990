using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using ImageManagerApp.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;
using Aldavel;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.Utility;
using Aldavel.ViewModel;
using Aldavel.ViewModel.DocumentViewerViewer;
using Aldavel.ViewModel.Tables.Edit;
using Aldavel.ViewModel.Tables.Search;
using Aldavel.Views.DocumentViewer;
using Aldavel.Views.Tables.Edit;

namespace Red_Inventory_Management.ViewModel
{
    class EditProductMedicalViewModel : EditItemModel<ProductListEntity>
    {
        private ICommonFuncDI _commonFuncDI;
        private ProductListEntity _productListEntity;
        private IFileConfig _fileConfig;
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageBatchNumbers _manageBatchNumbers;
        private IManageLogin _manageLogin;
        ObservableCollection<CustomList<string, string>> _subcategoryList = new ObservableCollection<CustomList<string, string>>();
        private IManageProductCategory _manageProductCategory;
        private IManageProductsSubCategories _manageProductsSubCategories;
        private IManageProductCodes _manageProductCodes;
        private IServiceProvider _serviceProvider;
        private CustomList<string, string> _selectedSubcategory;
        private CustomList<string, string> _selectedCategory;
        private string _subCategoryLabelText;

        private string _categoryLabelText;

        private string _categoryText;
        private string _subcategoryText;
        private bool _showPurchaseWithOrWithoutTax;
        private bool _showSaleWithOrWithoutTax;
        private bool _showBatchNumber;
        private bool _showOpeningStock;
        private bool _showQuantity = true;
        private bool _showExpiryDate = true;
        private bool _showMFGDate = true;
        private bool _showHsnCode = true;
        private bool _showCommission = true;
        private bool _showCompanyName = true;
        private bool _showSecondUnit;
        private bool _showPacking = true;
        private bool _showMFR = true;
        private bool _showFristUnit = true;
        private bool _showDiscount = true;
        private bool _showAlias = true;
        private bool _showProductCategory = true;
        private bool _showProductsubcategory = true;
        private bool _showWholeSellPriceA = true;
        private bool _showCostPrice = true;
        private bool _showMRP = true;
        private bool _showGSTTaxSlabField = true;
        private bool _showWholeSellPriceB = true;
        private bool _showWholeSellPriceC = true;
        private bool _showAdCess = false;
        private bool showDescription = false;
        public bool _showProductSubCategory = false;


        private string _defaultHSNCodeValue;
        private string _defaultUnit;
        private BindableTransactionBodyListEntity _selectedBody;
        private const string SHOW_AD_CESS = "ShowAdCess";
        private bool _isFillCategoryFromEditMode;

        public List<bool> bools = new List<bool>()
        {
            true,false
        };
        private bool _showProductType = true;
        private bool _showProductCode = true;
        private bool _showDescription = true;
        private bool _showImage = true;
        private bool _showSizeName = true;
        private bool _showBrandName = true;
        private bool _showWeight = true;

        public bool _isPopupOpen;
        private string _doseText;
        Visibility _isProductIdVisible;
        private Visibility _isDescriptionVisible;
        private string _openingStockStripText;
        private string _AdCess;
        private string _openingStockPcsText;
        private string _supplierName;
        public string _commission;
        private string _discount;
        private string _conFactor;
        private string _costPrice;
        public string _sellPriceA;
        public string _sellPriceB;
        public string _sellPriceC;
        public string _pack;
        public string _openingStock;
        public string _quantity;
        public string _MRP;
        private string _expiryDate;
        private string _mfgDate;

        ICommand _formatDateCommand;
        ICommand _addProductCodeCommand;
        private ICommand _addBatchNumberCommand;
        private ProductCodeWindow _productCodeWindow;
        private IEnumerable<ProductCodeEntity> _productCodes;
        private IEnumerable<BatchNumberEntity> _batchNumberEntities;
        private int _selectionStart;
        private ICommand _moveFocusToNextControlCommand;
        private bool _isOpeningStockFocused;
        private decimal _dose;
        private bool _showAveragePurchasePrice;
        private bool _showFieldForMedicalOnly;
        private Visibility _isUnitStrip;
        private Visibility _isUnitNonStrip;
        private bool _isProductNameFocused;
        private ICommand _openPartyListCommand;
        private TransactionType _transactionTypes;
        private string _SupplierId;
        public Visibility _companyNameVisibility;
        private List<string> _supplierList = new List<string>()
        {
            "No",
            "Yes"
        };
        public string _selectIsSupplier;
        private ObservableCollection<CustomList<string, string>> _categoryList;
        public string _selectUnit;
        public string _selectSecondUnit;
        public string _craditorcashstrig;
        public string _selectGSTTaxSlab;
        public string _defaultGSTTaxSlab;
        public string _selectIsTaxIncludedInCostPrice;
        public string _selectIsTaxIncludedInSalePrice;
        private bool _showTaxInSellPrice;
        private bool _showTaxInCostPrice;
        bool _areAllPriceSame = true;
        private List<string> _taxList;
        private List<string> _productTypeList;
        public string _selectProductType;
        private List<string> _unitList;
        private List<string> _CraditorCash;
        private List<string> _GSTTaxSlabList;
        private ObservableCollection<BindableTransactionBodyListEntity> _transactionBody;
        private ICommand _focusNewRowCommandOnCompanyNameCheckBox;
        private bool _CompanyNameCheckbox;
        private string _CompanyName;
        private string _productCode;
        bool _allowDuplicate = true;
        private string _weight;
        private bool isActionFromExcelImport;
        private bool isPreviousActionCreateCopy;
        private ICommand _documentCommand;
        public bool _isEdit;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private ICommand _uploadImageCommand;
        public string Filepath;
        public string FileName;
        private BitmapImage _imagepathtodisplayxmal;

        public EditProductMedicalViewModel(ProductListEntity item, bool newRecord, string itemName, ICommonFuncDI commonFuncDI, IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions, IManageLogin manageLogin, IManageBatchNumbers manageBatchNumbers, IManageProductCategory manageProductCategory, IManageProductsSubCategories manageProductsSubCategories, IManageProductCodes manageProductCodes, IServiceProvider serviceProvider) : base(item, newRecord, itemName)
        {
            try
            {
                TaxList = CommonFunc.GetEnumValues(typeof(TaxInfo));
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                {
                    UnitList = CommonFunc.GetEnumValuesForMedical(typeof(Unit));
                }
                else
                {
                    UnitList = CommonFunc.GetEnumValuesForOther(typeof(Unit));
                }
                _manageLogin = manageLogin;
                _managePartner = managePartner;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProducts = manageProducts;
                _manageTransactions = manageTransactions;
                _manageBatchNumbers = manageBatchNumbers;
                _manageProductCategory = manageProductCategory;
                _manageProductsSubCategories = manageProductsSubCategories;
                _manageProductCodes = manageProductCodes;
                _serviceProvider = serviceProvider;
                GSTTaxSlabList = CommonFunc.GetEnumValues(typeof(GSTTaxSlabEnum));
                // None is taken out of the list so it cannot be picked. It still marks an unset
                // slab on Item, as the check below shows.
                GSTTaxSlabList.Remove(GSTTaxSlabEnum.NoTax.ToString());
                ProductTypeList = CommonFunc.GetEnumValues(typeof(ProductType));
                ShowFiledForMedicalOnly = Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store) ? true : false;
                IsProductNameFocused = true;
                OpeningStockStripText = "Opening Stock:";
                IsUnitStrip = Visibility.Visible;
                IsUnitNonStrip = Visibility.Visible;
                _commonFuncDI = commonFuncDI;
                SubCategoryLabelText = "Subcategory:";
                CategoryLabelText = "Product Category:";
                _fileConfig = new FileConfig();
                // Must run before the new-item defaults below, because they read _defaultUnit,
                // _defaultHSNCodeValue and _defaultGSTTaxSlab that it sets.
                ReadVisibility();
                if (IsNewItem())
                {
                  
                    SelectIsTaxIncludedInCostPrice = Item.IsTaxIncludedInCostPrice ? TaxInfo.WithTax.ToString() : TaxInfo.WithoutTax.ToString();
                    SelectIsTaxIncludedInSalePrice = Item.IsTaxIncludedInSellPrice ? TaxInfo.WithTax.ToString() : TaxInfo.WithoutTax.ToString();
                    if (string.IsNullOrEmpty(Item.Category))
                    {
                        Item.Category = "General";
                    }
                    SelectIsSupplier = "No";
                    IsProductIdVisible = Visibility.Collapsed;
                    SelectProductType = ProductType.Product.ToString();
                    IsCreateCopyButtonVisible = false;
                    if (string.IsNullOrEmpty(Item.HSNCode))
                    {
                        Item.HSNCode = _defaultHSNCodeValue;

                    }
                    if (string.IsNullOrEmpty(Item.Unit))
                    {
                        SelectUnit = _defaultUnit;
                        Item.Unit = _defaultUnit;
                    }
                    // Enum.Parse throws on a name that is not a slab. The outer catch then logs
                    // it, and the rest of the constructor is skipped.
                    if (Item.GSTTaxSlab == GSTTaxSlabEnum.NoTax && !string.IsNullOrEmpty(_defaultGSTTaxSlab))
                    {
                        GSTTaxSlabEnum gstTaxSlab = (GSTTaxSlabEnum)Enum.Parse(typeof(GSTTaxSlabEnum), _defaultGSTTaxSlab);
                        Item.GSTTaxSlab = gstTaxSlab;
                        SelectGSTTaxSlab = gstTaxSlab.ToString();
                    }
                    // Zero prices are left blank rather than shown as "0.00". This also keeps the
                    // same-price copying rules from seeing a filled field.
                    if (Item.SellPriceA != 0)
                    {
                        SellPriceA = Item.SellPriceA.ToString();
                    }
                    if (Item.CostPrice != 0)
                    {
                        CostPrice = Item.CostPrice.ToString();
                    }
                    if (Item.MRP != 0)
                    {
                        MRP = Item.MRP.ToString();
                    }
                    var sortData = new PagingControlProject.SortData("Category", System.ComponentModel.ListSortDirection.Ascending, "");
                    FillCategories(sortData);
                }
                else
                {
                    OnEdit();
                }
                // The snapshot is taken after all defaults and edits have been applied to Item.
                // Close compares against it to decide whether to ask before exiting.
                _productListEntity = _commonFuncDI.Clone<ProductListEntity>(item);
                HasMinimizeButton = false;
                OpenProductListCommand = new RelayCommand(OpenProductList);
            }
            catch(Exception ex)
            {
                // Any failure during setup is only logged, and the window still opens with
                // whatever was set before the error.
                log.Error(ex.Message + "EditProductMedicalViewModel construtor");
            }    
        }
        private void OpenProductList(object row)
        {
        }
        /// <summary>
        /// Only the first ten matches, sorted by name, are loaded into the drop-down.
        /// </summary>
        void FillCategories(PagingControlProject.SortData sortData)
        {
            if (_categoryList == null)
                _categoryList = new ObservableCollection<CustomList<string, string>>();

            _categoryList.Clear();
            List<ProductCategoryEntity> list = _manageProductCategory.ListProductCategories(0, 10, sortData);
            if (list != null)
            {
                foreach (ProductCategoryEntity row in list)
                {
                    _categoryList.Add(new CustomList<string, string>() { DisplayName = row.Category, Value = row.Id });
                }
            }
        }
 
        public CustomList<string, string> SelectedSubcategory
        {
            get
            {
                return _selectedSubcategory;
            }
            set
            {
                SetProperty(ref _selectedSubcategory, value);

                if (value != null)
                {
                    SubcategoryText = value.DisplayName;
                }
            }
        }
        public CustomList<string, string> SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }
            set
            {
                SetProperty(ref _selectedCategory, value);
                FillSubCategoryList("", true);
            }
        }
        public string SubCategoryLabelText
        {
            get
            {
                return _subCategoryLabelText;
            }
            set
            {
                SetProperty(ref _subCategoryLabelText, value);
            }
        }
        public string CategoryLabelText
        {
            get
            {
                return _categoryLabelText;
            }
            set
            {
                SetProperty(ref _categoryLabelText, value);
            }
        }
        private void FillterSubCategoryList(string searchText)
        {
            if (_selectedCategory == null) return;
            var Sortdata = new PagingControlProject.SortData("Name", System.ComponentModel.ListSortDirection.Ascending, searchText);
            var list = _manageProductsSubCategories.ListProductCategoriesByCategoryId(_selectedCategory.Value, 0, 10, Sortdata);

            foreach (var row in list)
            {
                SubcategoryList.Add(new CustomList<string, string>() { DisplayName = row.Name, Value = row.Id });
            }
        }
        /// <summary>
        /// Resolves the category from the typed text when nothing is selected. It then reloads at
        /// most the first ten matching subcategories.
        /// </summary>
        private void FillSubCategoryList(string searchText, bool isCompleteName = false)
        {
            if (_selectedCategory == null && string.IsNullOrEmpty(_categoryText)) return;
            if (_selectedCategory == null)
            {
                var cate = _manageProductCategory.GetCategoryByName(_categoryText);
                if (cate == null) return;
                _selectedCategory = new CustomList<string, string>() { DisplayName = cate.Category, Value = cate.Id };
            }

            var Sortdata = new PagingControlProject.SortData("Name", System.ComponentModel.ListSortDirection.Ascending, searchText);
            _subcategoryList.Clear();
            var list = _manageProductsSubCategories.ListProductCategoriesByCategoryId(_selectedCategory.Value, 0, 10, Sortdata);

            foreach (var row in list)
            {
                _subcategoryList.Add(new CustomList<string, string>() { DisplayName = row.Name, Value = row.Id });
            }
        }
        public string CategoryText
        {
            get
            {
                return _categoryText;
            }
            // A null value is turned into an empty string, so the search filter is never null.
            set
            {
                SetProperty(ref _categoryText, value);
                if (value == null)
                {
                    _categoryText = "";
                }
                var Sortdata = new PagingControlProject.SortData("Category", System.ComponentModel.ListSortDirection.Ascending, _categoryText);
                if (_isFillCategoryFromEditMode == false)
                {
                    FillCategories(Sortdata);
                }
            }
        }
        public string SubcategoryText
        {
            get
            {
                return _subcategoryText;
            }
            set
            {
                SetProperty(ref _subcategoryText, value);
                if(_isFillCategoryFromEditMode==false)
                {
                    FillSubCategoryList(_subcategoryText);
                }
            }
        }
        public ObservableCollection<CustomList<string, string>> SubcategoryList
        {
            get
            {
                return _subcategoryList;
            }
            set
            {
                SetProperty(ref _subcategoryList, value);
            }
        }
        public bool ShowPurchaseWithOrWithoutTax
        {
            get
            {
                return _showPurchaseWithOrWithoutTax;
            }
            set
            {
                SetProperty(ref _showPurchaseWithOrWithoutTax, value);
            }
        }
        public bool ShowSaleWithOrWithoutTax
        {
            get
            {
                return _showSaleWithOrWithoutTax;
            }
            set
            {
                SetProperty(ref _showSaleWithOrWithoutTax, value);
            }
        }

        public bool ShowBatchNumber
        {
            get
            {
                return _showBatchNumber;
            }
            set
            {
                SetProperty(ref _showBatchNumber, value);
            }
        }
        public bool ShowOpeningStock
        {
            get
            {
                return _showOpeningStock;
            }
            set
            {
                SetProperty(ref _showOpeningStock, value);
            }
        }
        public bool ShowQuantity
        {
            get
            {
                return _showQuantity;
            }
            set
            {
                SetProperty(ref _showQuantity, value);
            }
        }
        public bool ShowExpiryDate
        {
            get
            {
                return _showExpiryDate;
            }
            set
            {
                SetProperty(ref _showExpiryDate, value);
            }
        }
        public bool ShowMFGDate
        {
            get
            {
                return _showMFGDate;
            }
            set
            {
                SetProperty(ref _showMFGDate, value);
            }
        }
        public bool ShowHsnCode
        {
            get
            {
                return _showHsnCode;
            }
            set
            {
                SetProperty(ref _showHsnCode, value);
            }
        }
        public bool ShowCommission
        {
            get
            {
                return _showCommission;
            }
            set
            {
                SetProperty(ref _showCommission, value);
            }
        }
        public bool ShowCompanyName
        {
            get
            {
                return _showCompanyName;
            }
            set
            {
                SetProperty(ref _showCompanyName, value);
            }
        }
        public bool ShowSecondUnit
        {
            get
            {
                return _showSecondUnit;
            }
            set
            {
                SetProperty(ref _showSecondUnit, value);
            }
        }
        public bool ShowPacking
        {
            get
            {
                return _showPacking;
            }
            set
            {
                SetProperty(ref _showPacking, value);
            }
        }
        public bool ShowMFR
        {
            get
            {
                return _showMFR;
            }
            set
            {
                SetProperty(ref _showMFR, value);
            }
        }
        public bool ShowFristUnit
        {
            get
            {
                return _showFristUnit;
            }
            set
            {
                SetProperty(ref _showFristUnit, value);
            }
        }
        public bool ShowDiscount
        {
            get
            {
                return _showDiscount;
            }
            set
            {
                SetProperty(ref _showDiscount, value);
            }
        }
        public bool ShowAlias
        {
            get
            {
                return _showAlias;
            }
            set
            {
                SetProperty(ref _showAlias, value);
            }
        }
        public bool ShowProductCategory
        {
            get
            {
                return _showProductCategory;
            }
            set
            {
                SetProperty(ref _showProductCategory, value);
            }
        }
        public bool ShowProductSubcategory
        {
            get
            {
                return _showProductsubcategory;
            }
            set
            {
                SetProperty(ref _showProductsubcategory, value);
            }
        }
        public bool ShowWholeSellPriceA
        {
            get
            {
                return _showWholeSellPriceA;
            }
            set
            {
                SetProperty(ref _showWholeSellPriceA, value);
            }
        }
        public bool ShowCostPrice
        {
            get
            {
                return _showCostPrice;
            }
            set
            {
                SetProperty(ref _showCostPrice, value);
            }
        }
        public bool ShowMRP
        {
            get
            {
                return _showMRP;
            }
            set
            {
                SetProperty(ref _showMRP, value);
            }
        }
        public bool ShowGSTTaxSlabField
        {
            get
            {
                return _showGSTTaxSlabField;
            }
            set
            {
                SetProperty(ref _showGSTTaxSlabField, value);
            }
        }
        public bool ShowWholeSellPriceB
        {
            get
            {
                return _showWholeSellPriceB;
            }
            set
            {
                SetProperty(ref _showWholeSellPriceB, value);
            }
        }
        public bool ShowWholeSellPriceC
        {
            get
            {
                return _showWholeSellPriceC;
            }
            set
            {
                SetProperty(ref _showWholeSellPriceC, value);
            }
        }
        public bool ShowAdCess
        {
            get
            {
                return _showAdCess;
            }
            set
            {
                SetProperty(ref _showAdCess, value, SHOW_AD_CESS);
            }
        }
        public bool GetShowDescription()
        {
            return showDescription;
        }
        private void SetShowDescription(bool value)
        {
            showDescription = value;
        }
        public bool ShowProductSubCategory
        {
            get
            {
                return _showProductSubCategory;
            }
            set
            {
                SetProperty(ref _showProductSubCategory, value, "ShowProductSubCategory");
            }
        }
        
        public List<bool> Bools
        {
            get
            {
                return bools;
            }
            set
            {
                SetProperty(ref bools, value);
            }
        }
        
        /// <summary>
        /// Applies the settings file for the current store type to the field flags. If the file
        /// does not exist, every flag keeps its field initialiser and the default HSN code, unit
        /// and tax slab stay null.
        /// </summary>
        void ReadVisibility()
        {
            var newFilePath = $"{Common.CommonInfo.SystemFilePath}//{_commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType)}";
            if (!File.Exists(newFilePath))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(newFilePath);
            // If the ProductEdit node is absent, the reads below fall back to their defaults
            // rather than failing.
            var xnProductEdit = doc.SelectSingleNode("//ProductEdit");
            ShowSaleWithOrWithoutTax = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowWithOrWithoutTax", false);
            ShowPurchaseWithOrWithoutTax = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowPurchaseWithOrWithoutTax", false);
            ShowSecondUnit = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowSecondUnit", false);
            ShowWholeSellPriceC = ReadeAttr(xnProductEdit, "ShowWholeSellPriceC");
            ShowWholeSellPriceB = ReadeAttr(xnProductEdit, "ShowWholeSellPriceB");
            ShowDiscount = ReadeAttr(xnProductEdit, "ShowDiscount");
            ShowCompanyName = ReadeAttr(xnProductEdit, "ShowCompanyName");
            ShowAlias = ReadeAttr(xnProductEdit, "ShowAlias", false);
            bool.TryParse(_commonFuncDI.ReadeAttrAsStr(xnProductEdit, "AllowDuplicate", "value", "false"), out bool allowDuplicate);
            AllowDuplicate = allowDuplicate;
            // Without the company-name field there is no way to pick a supplier, so the supplier
            // choice is forced to "No".
            if (!ShowCompanyName)
            {
                SelectIsSupplier = "No";
            }
            ShowPacking = ReadeAttr(xnProductEdit, "ShowPacking");
            ShowFristUnit = ReadeAttr(xnProductEdit, "ShowFristUnit");
            // The tax-included defaults come from the file only for new products; existing
            // products keep their stored choice.
            if (IsNewItem())
            {
                ShowTaxInSellPrice = _commonFuncDI.ReadeAttr(xnProductEdit, "SelectIsTaxIncludedInSellPrice", false);
                ShowTaxInCostPrice = _commonFuncDI.ReadeAttr(xnProductEdit, "SelectIsTaxIncludedInSellPrice", false);
            }
            ShowBatchNumber = ReadeAttr(xnProductEdit, "ShowBatchNumber");
            ShowOpeningStock = ReadeAttr(xnProductEdit, "ShowOpeningStock");
            ShowQuantity = ReadeAttr(xnProductEdit, "ShowQuantity");
            ShowExpiryDate = ReadeAttr(xnProductEdit, "ShowExpiryDate");
            ShowMFGDate = ReadeAttr(xnProductEdit, "ShowMFGDate");
            ShowHsnCode = ReadeAttr(xnProductEdit, "ShowHsnCode");
            ShowCommission = ReadeAttr(xnProductEdit, "ShowCommission");
            ShowProductType = ReadeAttr(xnProductEdit, "ShowProductType");
            ShowAdCess = ReadeAttr(xnProductEdit, SHOW_AD_CESS, false);
            ShowDescription = ReadeAttr(xnProductEdit, "ShowDescription");
            ShowImage = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowImage", false);
            ShowSizeName = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowSizeName", false);
            ShowBrandName = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowBrand", false);
            ShowWeight = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowWeight", false);
            // ShowCommission and ShowProductType are each read twice. The later read, with a
            // default of false, decides the final value.
            ShowCommission = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowCommission", false);
            ShowProductCategory = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowProductCategory", true);
            log.Info("ShowProductCategory "+ ShowProductCategory.ToString());
            ShowProductSubcategory = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowProductSubcategory", false);
            ShowWholeSellPriceA = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowWholeSellPriceA", true);
            ShowCostPrice = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowCostPrice", false);
            ShowGSTTaxSlabField = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowGSTTaxSlabField", false);
            ShowMRP = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowMRP", false);
            ShowProductType = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowProductType", false);
            AreAllPriceSame = _commonFuncDI.ReadeAttr(xnProductEdit, "AreAllPriceSame",false);
            // The defaults apply only to a new product. The constructor relies on them being read
            // before it fills the unit, HSN code and tax slab.
            if (IsNewItem())
            {
                DefaultHSNCodeValue = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "ShowHsnCode", "value", null);
                // When the attribute is absent, the default slab name is "Nill"; the constructor
                // then parses this name into the enum.
                DefaultGSTTaxSlab = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "DefaultTaxSlab", "value", GSTTaxSlabEnum.Tax0.ToString());
                DefaultUnit = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "DefaultUnit", "value", "PCS");
            }
            // Medical stores always show the manufacturer field. The average purchase price
            // defaults to on only for store types other than medical and standard, and the file
            // can still override it.
            bool showAveragePricePurchasePrice = false;
            if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
            {
                ShowMFR = true;
                showAveragePricePurchasePrice = false;
            }
            else
            {
                ShowMFR = false;
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                {
                    showAveragePricePurchasePrice = false;
                }
                else
                {
                    showAveragePricePurchasePrice = true;
                }
            }
            ShowProductCode = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowProductCode",false);
            ShowAveragePurchasePrice = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowAveragePrice", showAveragePricePurchasePrice);
        }
        public string DefaultHSNCodeValue { get => _defaultHSNCodeValue; set => _defaultHSNCodeValue = value; }
        public string DefaultUnit { get => _defaultUnit; set => _defaultUnit = value; }

        public ICommand OpenProductListCommand { get; }

        public BindableTransactionBodyListEntity SelectedBody
        {
            get
            {
                return _selectedBody;
            }
            set
            {
                
                // Choosing an empty row jumps to the first free row after the last filled one and
                // opens its product list. Otherwise the row with the same Index is used.
                if (value != null && string.IsNullOrEmpty(value.ProductName) == true)
                {
                    var index = GetLastFilledRow();
                    var nextRow = GetNextRow(index);
                    if (nextRow != null)
                    {
                        nextRow.OpenProductList("");

                        SetProperty(ref _selectedBody, nextRow);
                    }
                    return;
                }
                if (value != null)
                {
                    BindableTransactionBodyListEntity filter = TransactionBody.Where(x => x.Index == value.Index).FirstOrDefault();

                    SetProperty(ref _selectedBody, filter);
                    return;

                }
                int lastFilledRowIndex = GetLastFilledRow();
                if (lastFilledRowIndex < 0)
                {
                    lastFilledRowIndex = 0;
                }
                
                BindableTransactionBodyListEntity filter1 = TransactionBody.Where(x => x.Index == lastFilledRowIndex).FirstOrDefault();
                SetProperty(ref _selectedBody, filter1);
            }
        }
        /// <summary>
        /// Returns -1 when no row has a product name.
        /// </summary>
        private int GetLastFilledRow()
        {
            int result = -1;
            var lastfilled = TransactionBody.Where(x => string.IsNullOrEmpty(x.ProductName) == false).LastOrDefault();
            if (lastfilled != null)
            {
                result = TransactionBody.Where(x => string.IsNullOrEmpty(x.ProductName) == false).LastOrDefault().Index;
            }
            return result;
        }

        private BindableTransactionBodyListEntity GetNextRow(int index)
        {
            BindableTransactionBodyListEntity nextRow = TransactionBody.Where(x => x.Index == index + 1 && string.IsNullOrEmpty(x.ProductName) == true).FirstOrDefault();
            int nextCounter = 0;
            while (nextRow == null && nextCounter < 100)
            {
                nextRow = TransactionBody.Where(x => x.Index == index + nextCounter && string.IsNullOrEmpty(x.ProductName) == true).FirstOrDefault();
                nextCounter++;
            }
            return nextRow;
        }
        public bool ShowProductType
        {
            get
            {
                return _showProductType;
            }
            set
            {
                SetProperty(ref _showProductType, value);
            }
        }

        public bool ShowProductCode
        {
            get
            {
                return _showProductCode;
            }
            set
            {
                SetProperty(ref _showProductCode, value);
            }
        }

        public bool ShowDescription
        {
            get
            {
                return _showDescription;
            }
            set
            {
                SetProperty(ref _showDescription, value);
            }
        }
        public bool ShowImage
        {
            get
            {
                return _showImage;
            }
            set
            {
                SetProperty(ref _showImage, value);
            }
        }
        public bool ShowSizeName
        {
            get
            {
                return _showSizeName;
            }
            set
            {
                SetProperty(ref _showSizeName, value);
            }
        }
        public bool ShowBrandName
        {
            get
            {
                return _showBrandName;
            }
            set
            {
                SetProperty(ref _showBrandName, value);
            }
        }
        public bool ShowWeight
        {
            get
            {
                return _showWeight;
            }
            set
            {
                SetProperty(ref _showWeight, value);
            }
        }
        /// <summary>
        /// A missing node gives the default, and a missing ShowOpeningStock node keeps the current
        /// value. A node that exists without a readable "visibility" attribute counts as false, not
        /// as the default.
        /// </summary>
        private bool ReadeAttr(XmlNode xnProductEdit, string name, bool defaultValue = true)
        {
            var showOpeningStockNode = xnProductEdit?.SelectSingleNode(name);
            if (showOpeningStockNode == null)
            {
                if(name== "ShowOpeningStock")
                {
                    return _showOpeningStock;
                }
                return defaultValue;
            }
            bool showVisibility = false;
            if (showOpeningStockNode.Attributes["visibility"] != null)
            {
                bool.TryParse(showOpeningStockNode.Attributes["visibility"].Value, out showVisibility);
            }
            return showVisibility;
        }
        /// <summary>
        /// Same rules as the overload above, but the boolean is read from the attribute named by
        /// attribName.
        /// </summary>
        private bool ReadeAttr(XmlNode xnProductEdit, string name, string attribName, bool defaultValue = true)
        {
            var showOpeningStockNode = xnProductEdit?.SelectSingleNode(name);
            if (showOpeningStockNode == null)
            {
                if (name == "ShowOpeningStock")
                {
                    return _showOpeningStock;
                }
                return defaultValue;
            }
            bool showVisibility = false;
            if (showOpeningStockNode.Attributes[attribName] != null)
            {
                bool.TryParse(showOpeningStockNode.Attributes[attribName].Value, out showVisibility);
            }
            return showVisibility;
        }

        /// <summary>
        /// Loads an existing product into the text fields. Each assignment goes through its
        /// property setter, which writes the same value back to Item.
        /// </summary>
        void OnEdit()
        {
            IsCreateCopyButtonVisible = true;
            // Both checks are explicit, so a null IsSupplierName leaves the supplier choice unset.
            if (Item.IsSupplierName == true)
            {
                SelectIsSupplier = "Yes";
            }
            if (Item.IsSupplierName == false)
            {
                SelectIsSupplier = "No";
            }
            SupplierName = Item.SupplierName;
            SupplierId = Item.SupplierId;
            SelectGSTTaxSlab = Item.GSTTaxSlab.ToString();
            IsProductIdVisible = Visibility.Visible;
            CostPrice = Convert.ToString(Item.CostPrice);
            Discount = Convert.ToString(Item.Discount);
            Pack = Convert.ToString(Item.Pack);
            SellPriceA = Convert.ToString(Item.SellPriceA);
            SellPriceB = Convert.ToString(Item.SellPriceB);
            SellPriceC = Convert.ToString(Item.SellPriceC);
            OpeningStock = Convert.ToString(Math.Round(Item.OpeningStock.GetValueOrDefault(), 2));
            Quantity = Convert.ToString(Item.Quantity);
            AdCess = Math.Round(Item.CESS, 2).ToString();
            SelectProductType= Item.ProductType.ToString();
            if (Item.ExpiryDate != default(DateTime))
            {
                ExpiryDate = CommonFunc.ConvertDateToMMYYYY(Item.ExpiryDate);
            }
            if (Item.MFGDate.GetValueOrDefault() != default(DateTime))
            {
                MFGDate = CommonFunc.ConvertDateToMMYYYY(Item.MFGDate.GetValueOrDefault());
            }
            MRP = Convert.ToString(Item.MRP);
            int unit = 0;
            // The unit may be stored as the number of a Unit enum member; it is shown by name
            // either way. For example, a stored "3" shows as the name of member 3.
            if (int.TryParse(Item.Unit, out unit))
            {
                var s=(Unit)unit;
                SelectUnit = s.ToString();
            }
            else
            {
                SelectUnit = Convert.ToString(Item.Unit);
            }
            

            Commission = Convert.ToString(Item.Commission);
            Imagepathtodisplayxmal = WPFBasedCommon.ConvertToBitmapImage(Item.Image);
            Weight= Math.Round(Item.Weight.GetValueOrDefault(), 2).ToString();

            SelectIsTaxIncludedInSalePrice = Item.IsTaxIncludedInSellPrice ? TaxInfo.WithTax.ToString() : TaxInfo.WithoutTax.ToString();
            SelectIsTaxIncludedInCostPrice = Item.IsTaxIncludedInCostPrice ? TaxInfo.WithTax.ToString() : TaxInfo.WithoutTax.ToString();

            var queryOptions = new PagingControlProject.SortData("Code", System.ComponentModel.ListSortDirection.Ascending, "")
            {
                ClientId = Common.CommonInfo.ClientId,
                CompanyId = Common.CommonInfo.SelectedCompanyId,
                IsSeparateProductForEveryCompany = Common.CommonInfo.IsSeparateProductsForEveryCompany,
                SearchText = "",
             };
           _productCodes= _manageProductCodes.GetProductCodeByProductId(Item.Id, 0, 20, queryOptions);

            ProductCategoryEntity categoryEntity = null;
            if (Item.CategoryId != null)
            {
                categoryEntity = _manageProductCategory.GetCategoryById(Item.CategoryId);
            }
            if (categoryEntity != null)
            {
                // While this guard is set, the CategoryText and SubcategoryText setters skip their
                // database lookups. The guard must be cleared again right after, or typing in the
                // boxes would stop refreshing the lists.
                _isFillCategoryFromEditMode = true;
                CategoryText = categoryEntity.Category;
                _isFillCategoryFromEditMode = false;
                IsPopupOpen = false;
            }
            if (Item.SubCategoryId != null)
            {
                var subCategoryEntity = _manageProductsSubCategories.GetProductSubCategoryById(Item.SubCategoryId);
                if (subCategoryEntity != null)
                {
                    // The subcategory is assigned under the same guard. This keeps SubcategoryText
                    // from re-querying and clearing the list the selection came from.
                    _isFillCategoryFromEditMode = true;
                    SelectedSubcategory = new CustomList<string, string>() { DisplayName = subCategoryEntity.Name, Value = subCategoryEntity.Id };
                    SubcategoryText = _selectedSubcategory.DisplayName;
                    IsPopupOpen = false;
                    _isFillCategoryFromEditMode = false;
                }
            }
            ConFactor = Convert.ToString(Item.ConFactor);

            // The average cost is stored rounded to two decimals, and a null average becomes 0.
            Item.AverageCostPrice = Math.Round(Item.AverageCostPrice.GetValueOrDefault(), 2);

        }
        public bool IsPopupOpen
        {
            get
            {
                return _isPopupOpen;
            }
            set
            {
                SetProperty(ref _isPopupOpen, value);
            }
        }

        /// <summary>
        /// A product counts as new when its Id is empty or the string "0".
        /// </summary>
        private bool IsNewItem()
        {
            return Item.Id == "0" || string.IsNullOrEmpty(Item.Id);
        }

        public string DoseText
        {
            get
            {
                return _doseText;
            }
            set
            {
                SetProperty(ref _doseText, value);
            }
        }
        public Visibility IsProductIdVisible
        {
            get
            {
                return _isProductIdVisible;
            }
           set
            {
                SetProperty(ref _isProductIdVisible, value);
            }
        }
        public Visibility IsDescriptionVisible
        {
            get
            {
                return _isDescriptionVisible;
            }
            set
            {
                SetProperty(ref _isDescriptionVisible, value);
            }
        }
        public string OpeningStockStripText
        {
            get
            {
                return _openingStockStripText;
            }
            set
            {
                SetProperty(ref _openingStockStripText, value);
            }
        }
        public string AdCess
        {
            get
            {
                return _AdCess;
            }
            set
            {
                SetProperty(ref _AdCess, value);
                // The text is stored even when it is invalid; only Item.CESS keeps its previous
                // value in that case.
                if (!CommonFunc.IsValidDecimal(_AdCess, out decimal outValue))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Please provide valid decimal value for cess.");
                    return;
                }
                Item.CESS = outValue;


            }
        }
        public string OpeningStockPcsText
        {
            get
            {
                return _openingStockPcsText;
            }
            set
            {
                SetProperty(ref _openingStockPcsText, value);
            }
        }
        public string SupplierName
        {
            get
            {
                return _supplierName;
            }
            set
            {
                SetProperty(ref _supplierName, value);
                Item.SupplierName = value;
            }
        }
        public string Commission
        {
            get
            {
                return _commission;
            }
            set
            {
                // Input that is not a decimal is rejected with an alert and both the text and Item
                // keep their old values. Valid input is shown with two decimals, so "5" shows as
                // "5.00".
                if (CommonFunc.IsValidDecimal(value, out decimal outValue))
                {
                    value = outValue.ToString("f2");
                    SetProperty(ref _commission, value);
                    Item.Commission = Math.Round(outValue, 2);

                }
                else
                {
                    NotificationProvider.Alert("Commission", "Please enter valid decimal value for commission.");
                }
            }
        }
        public string Discount
        {
            get
            {
                return _discount;
            }
            set
            {
                if (CommonFunc.IsValidDecimal(value, out decimal o))
                {
                    value = o.ToString("f2");
                    SetProperty(ref _discount, value);
                    Item.Discount = o;
                }
                else
                {
                    NotificationProvider.Alert("Discount", "Please enter valid decimal value for discount.");
                }
            }
        }
        public string ConFactor
        {
            get
            {
                return _conFactor;
            }
            set
            {
                // Only valid decimals are applied; invalid input is ignored silently, with no
                // alert. The stored factor is the value cut to two decimals, so "2.5" is stored as
                // 2.50.
                if (CommonFunc.IsValidDecimal(value, out decimal outValue))
                {
                    value = outValue.ToString("f2");
                    SetProperty(ref _conFactor, value);
                    decimal conFactor = 0;
                    decimal.TryParse(string.Format("{0:0.00}", outValue), out conFactor);
                    SetProperty(ref _conFactor, value);
                    Item.ConFactor = conFactor;
                }
            }
        }
        public string CostPrice
        {
            get
            {
                return _costPrice;
            }
            set
            {
                // The text is normalised to two decimals before it is stored. AverageCostPrice is
                // seeded from the first cost only while it has no value yet.
                if (CommonFunc.IsValidDecimal(value, out decimal outValue))
                {
                    value = outValue.ToString("f2");
                    SetProperty(ref _costPrice, value);
                    decimal costPrice = 0;
                    decimal.TryParse(string.Format("{0:0.00}", outValue), out costPrice);
                    Item.CostPrice = costPrice;
                    if (Item.AverageCostPrice == null)
                        Item.AverageCostPrice = Item.CostPrice;
                    // When all prices are kept the same, a new cost also fills sale price A and
                    // MRP, but only where those are still zero or blank. For example, with cost
                    // "12.5" and SellPriceA empty, SellPriceA becomes "12.50". A price already
                    // entered is never overwritten.
                    if (_areAllPriceSame)
                    {
                        if (Item.SellPriceA == 0)
                        {
                            if (!string.IsNullOrEmpty(SellPriceA))
                            {
                                CommonFunc.IsValidDecimal(SellPriceA, out decimal value1);
                                if (value1 == 0)
                                {
                                    SellPriceA = Item.CostPrice.ToString();
                                }
                            }
                            else
                            {
                                SellPriceA = Item.CostPrice.ToString();
                            }
                        }
                        if (Item.MRP == 0)
                        {
                            if (!string.IsNullOrEmpty(MRP))
                            {
                                CommonFunc.IsValidDecimal(MRP, out decimal value1);
                                if (value1 == 0)
                                {
                                    MRP = Item.CostPrice.ToString();
                                }
                            }
                            else
                            {
                                MRP = Item.CostPrice.ToString();
                            }
                        }
                    }
                }
                else
                {
                    NotificationProvider.Alert("Cost Price", "Please enter valid decimal value for cost.");
                }
            }
        }
        public string SellPriceA
        {
            get
            {
                return _sellPriceA;
            }
            set
            {
                if (CommonFunc.IsValidDecimal(value, out decimal outValue))
                {
                    value = outValue.ToString("f2");
                    SetProperty(ref _sellPriceA, value);
                    Item.SellPriceA = Math.Round(outValue, 2);
                    // Mirrors the cost rule. A new sale price A fills cost and MRP only when both
                    // the text and the stored value are still empty or zero.
                    if (_areAllPriceSame)
                    {
                        if (string.IsNullOrEmpty(CostPrice) && Item.CostPrice == 0)
                        {
                            CostPrice = Item.SellPriceA.ToString();
                        }
                        if (string.IsNullOrEmpty(MRP) && Item.MRP == 0)
                        {
                            MRP = Item.SellPriceA.ToString();
                        }
                    }
                }
                else
                {
                    NotificationProvider.Alert("SellPriceA", "Please enter valid decimal value for sellPriceA.");
                }
            }
        }
        public string SellPriceB
        {
            get
            {
                return _sellPriceB;
            }
            set
            {
                if (CommonFunc.IsValidDecimal(value, out decimal outValue))
                {
                    value = outValue.ToString("f2");
                    SetProperty(ref _sellPriceB, value);
                    Item.SellPriceB = Math.Round(outValue, 2);
                }
                else
                {
                    NotificationProvider.Alert("SellPriceB", "Please enter valid decimal value for sellPriceB.");
                }
            }
        }
        public string SellPriceC
        {
            get
            {
                return _sellPriceC;
            }
            set
            {
                if (CommonFunc.IsValidDecimal(value, out decimal outValue))
                {
                    value = outValue.ToString("f2");
                    SetProperty(ref _sellPriceC, value);
                    Item.SellPriceC = Math.Round(outValue, 2);
                }
                else
                {
                    NotificationProvider.Alert("SellPriceC", "Please enter valid decimal value for SellPriceC.");
                }
            }
        }
        public string Pack
        {
            get
            {
                return _pack;
            }
            set
            {
                SetProperty(ref _pack, value);
                Item.Pack = value;
            }
        }
        public string OpeningStock
        {
            get
            {
                return _openingStock;
            }
            set
            {
                // Unlike the price fields, the raw text is kept unformatted. Save later parses
                // this same text into RemainingQuantity.
                if (CommonFunc.IsValidDecimal(value, out decimal opStock))
                {
                    SetProperty(ref _openingStock, value);
                    Item.OpeningStock = opStock;
                }
                else
                {
                    NotificationProvider.Alert("OpeningStock", "Please enter valid decimal value for OpeningStock.");
                }
            }
        }
        public string Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                if (CommonFunc.IsValidDecimal(value, out decimal outvalue))
                {
                    SetProperty(ref _quantity, value);
                    Item.Quantity = outvalue;
                }
                else
                {
                    NotificationProvider.Alert("Quantity", "Please enter valid decimal value for OpeningStock.");
                }
            }
        }
        public string MRP
        {
            get
            {
                return _MRP;
            }
            set
            {
                if (CommonFunc.IsValidDecimal(value, out decimal outvalue))
                {
                    value = outvalue.ToString("f2");
                    SetProperty(ref _MRP, value);
                    Item.MRP = Math.Round(outvalue, 2);
                    // The copy to cost and sale price A happens only while MRP itself is zero and
                    // the target text is empty.
                    if (_areAllPriceSame)
                    {
                        if (string.IsNullOrEmpty(CostPrice) && Item.MRP == 0)
                        {
                            CostPrice = Item.MRP.ToString();
                        }
                        if (string.IsNullOrEmpty(SellPriceA) && Item.MRP == 0)
                        {
                            SellPriceA = Item.MRP.ToString();
                        }
                    }

                }
                else
                {
                    NotificationProvider.Alert("MRP", "Please enter valid decimal value for MRP.");
                }
            }
        }
        public string ExpiryDate
        {
            get
            {
                return _expiryDate;
            }
            set
            {
                try
                {
                    SetProperty(ref _expiryDate, value);
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The conversion yields the default date for text it cannot read. The text
                        // stays in the box, and Save checks expiry again for medical stores.
                        Item.ExpiryDate = CommonFunc.ConvertMMYYYYtoDate(value);
                        if (Item.ExpiryDate == default(DateTime))
                        {
                            NotificationProvider.Error(Common.CommonInfo.Caption, "Please enter valid date for Exipry Date.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message + "EditProductMedicalViewModel  ExpiryDate");
                }
            }
        }
        public string MFGDate
        {
            get
            {
                return _mfgDate;
            }
            set
            {
                try
                {
                    SetProperty(ref _mfgDate, value);
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The text is kept even if the conversion fails; errors raised here are
                        // logged, not shown to the user.
                        Item.MFGDate = CommonFunc.ConvertMMYYYYtoDate(value);
                        if (Item.MFGDate == null)
                        {
                            NotificationProvider.Error(Common.CommonInfo.Caption, "Please enter valid date for MFG Date.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message + "EditProductMedicalViewModel  MFGDate");
                }
            }
        }
        public ICommand FormatDateCommand
        {
            get
            {
                if (_formatDateCommand == null)
                {
                    _formatDateCommand = new RelayCommand(FormatDate, param => true);
                }
                return _formatDateCommand;
            }
            set
            {
                SetProperty(ref _formatDateCommand, value);
            }
        }

        public ICommand AddProductCodeCommand
        {
            get
            {
                if (_addProductCodeCommand == null)
                {
                    _addProductCodeCommand = new RelayCommand(ShowProductCodeWindow, param => true);
                }
                return _addProductCodeCommand;
            }
        }
        public ICommand AddBatchNumberCommand
        {
            get
            {
                if (_addBatchNumberCommand == null)
                {
                    _addBatchNumberCommand = new RelayCommand(ShowBatchNumberWindow, param => true);
                }
                return _addBatchNumberCommand;
            }
        }

        /// <summary>
        /// Batch numbers are loaded once and cached. The cache is dropped after a confirmed save so
        /// the next opening reloads them.
        /// </summary>
        private void ShowBatchNumberWindow(object obj)
        {
            log.Debug("New " + ItemName + " button");
            if (_batchNumberEntities == null)
            {
                _batchNumberEntities = _manageBatchNumbers.GetBatchNumberByProductId(Item.Id);
            }
            // ToList builds a new list, so the five blank rows are added to that copy, not to the
            // cached batch numbers.
            AddBlankRow(_batchNumberEntities.ToList());
            EditItemModel<BatchNumberEntity> model;
            ProductListEntity item = new ProductListEntity();
            _productCodeWindow = new ProductCodeWindow();
            var batchNumberViewModel = new EditBatchNumberViewModel();
            batchNumberViewModel.ProductId = item.Id;
            var batchNumberItems = GetBatchNumberItem(_batchNumberEntities);
            if (batchNumberItems == null)
            {
                batchNumberItems = new ObservableCollection<BatchNumberItem>();
            }
            if (batchNumberItems != null)
            {
                batchNumberViewModel.EnteredBatchNumbers = batchNumberItems;
            }
            batchNumberViewModel.OnSave += BatchNumberViewModel_OnSave;
            model = batchNumberViewModel;
            model.WindowState = WindowState.Normal;
            var editItemWindow = new EditItemWindow { DataContext = model };
            CommonAldavel.TopMostWindow(editItemWindow);
            editItemWindow.ShowDialog();
            if (model.SaveEdit == true)
            {
                NewRecord = false;
                _batchNumberEntities = null;
                NotificationProvider.Info(Common.CommonInfo.Caption, "Batch number Added");
            }
        }
        private void AddBlankRow(List<BatchNumberEntity> batchNumberEntities)
        {
            for (int i = 0; i < 5; i++)
            {
                batchNumberEntities.Add(new EntityLayer.TableEntity.BatchNumberEntity()
                {
                    ProductId = Item.Id
                });
            }
        }

        /// <summary>
        /// Saving batch numbers in the dialog also saves the whole product with them.
        /// </summary>
        private void BatchNumberViewModel_OnSave( IEnumerable<BatchNumberEntity> list)
        {
            _batchNumberEntities = list;
            Save("");
        }

        private void ShowProductCodeWindow(object obj)
        {
            log.Debug("New " + ItemName + " button");
            EditItemModel<ProductCodeEntity> model;
            ProductListEntity item = new ProductListEntity();
            _productCodeWindow = new ProductCodeWindow();
            var prodCodeViewModel = ActivatorUtilities.CreateInstance<EditProductCodeViewModel>(_serviceProvider);
            prodCodeViewModel.ProductId = item.Id;
            var prodCodes = GetProductCodeItem(_productCodes);
            if (prodCodes == null)
            {
                prodCodes = new ObservableCollection<ProductCodeItem>();
            }
            // A code typed on this screen is added to the dialog as a read-only row unless it is
            // already listed.
            if (!prodCodes.Select(x => x.Code).Contains(_productCode) && string.IsNullOrEmpty(_productCode) == false)
            {
                prodCodes.Add(new ProductCodeItem { Code = _productCode, IsEditingEnabled = false });
            }
            if (prodCodes != null)
            {
                prodCodeViewModel.EnteredProductCodes = prodCodes;
            }
            prodCodeViewModel.OnSave += ProdcutCodeViewModel_OnSave;
            model = prodCodeViewModel;
            model.WindowState = WindowState.Normal;
            var editItemWindow = new EditItemWindow { DataContext = model };
            CommonAldavel.TopMostWindow(editItemWindow);
            CommonAldavel.TopMostWindow(editItemWindow);
            editItemWindow.ShowDialog();
            if (model.SaveEdit == true)
            {
                NotificationProvider.Info("Product Code Added", $"Product Code:{item.Name}");
            }
        }

        private ObservableCollection<ProductCodeItem> GetProductCodeItem(IEnumerable<ProductCodeEntity> productCodes)
        {
            if (productCodes == null)
            {
                return null;
            }
            var productCodeItems = new List<ProductCodeItem>();
            foreach (var productcode in productCodes)
            {
                productCodeItems.Add(new ProductCodeItem
                {
                    Code = productcode.Code,
                    Id = productcode.Id,
                    IsSoldOut = productcode.IsSoldOut
                });
            }
            return CommonFunc.ConvertListToObservableCollection(productCodeItems);
        }

        private ObservableCollection<BatchNumberItem> GetBatchNumberItem(IEnumerable<BatchNumberEntity> batchNumberEntities)
        {
            if (batchNumberEntities == null)
            {
                return null;
            }
            var productCodeItems = new List<BatchNumberItem>();
            foreach (var productcode in batchNumberEntities)
            {
                productCodeItems.Add(new BatchNumberItem
                {
                    ProductId = productcode.ProductId,
                    BatchNumber = productcode.BatchNo,
                    ExpiryDate=CommonFunc.ConvertDateToMMYYYY(productcode.ExpiryDate.GetValueOrDefault()),
                    MFGDate = CommonFunc.ConvertDateToMMYYYY(productcode.MFGDate.GetValueOrDefault()),
                    MRP=productcode.MRP,
                    OpeningStock = productcode.OpeningStock,
                    SalePrice = productcode.SalePrice,
                   PurchasePrice=productcode.PurchasePrice,  Id=productcode.Id,
                });
            }
            return CommonFunc.ConvertListToObservableCollection(productCodeItems);
        }
        /// <summary>
        /// The chosen codes are kept here and written together with the product on the next Save.
        /// </summary>
        private void ProdcutCodeViewModel_OnSave(IEnumerable<ProductCodeEntity> list)
        {
            _productCodes = list;
            _productCodeWindow.Close();
        }

        /// <summary>
        /// Adds the separator after the month: "03" becomes "03/" and the caret moves to the end.
        /// </summary>
        private void FormatDate(object obj)
        {
            if (_expiryDate != null)
            {
                if (_expiryDate.Length ==2 && !ExpiryDate.EndsWith("/"))
                {
                    ExpiryDate += "/";
                    SelectionStart = ExpiryDate.Length;
                }
            }
        }
        public int SelectionStart
        {
            get
            {
                return _selectionStart;
            }
            set
            {
                SetProperty(ref _selectionStart, value);
            }
        }
        public ICommand MoveFocusToNextControlCommand
        {
            get
            {
                if (_moveFocusToNextControlCommand == null)
                {
                    _moveFocusToNextControlCommand = new RelayCommand(MoveFocusToNextControl, param => true);
                }
                return _moveFocusToNextControlCommand;
            }
            set
            {
                SetProperty(ref _moveFocusToNextControlCommand, value);
            }
        }
        public bool IsOpeningStockFocused
        {
            get
            {
                return _isOpeningStockFocused;
            }
            set
            {
                SetProperty(ref _isOpeningStockFocused, value);
            }
        }

        private void MoveFocusToNextControl(object paramter)
        {
            IsOpeningStockFocused = true;
        }
        public decimal Dose
        {
            get
            {
                return _dose;
            }
            set
            {
                SetProperty(ref _dose, value);
            }
        }
        public bool ShowAveragePurchasePrice
        {
            get
            {
                return _showAveragePurchasePrice;
            }
            set
            {
                SetProperty(ref _showAveragePurchasePrice, value);
            }
        }
        public bool ShowFiledForMedicalOnly
        {
            get
            {
                return _showFieldForMedicalOnly;
            }
            set
            {
                SetProperty(ref _showFieldForMedicalOnly, value);
            }
        }
        public Visibility IsUnitStrip
        {
            get
            {
                return _isUnitStrip;
            }
            set
            {
                SetProperty(ref _isUnitStrip, value);
            }
        }
        public Visibility IsUnitNonStrip
        {
            get
            {
                return _isUnitNonStrip;
            }
            set
            {
                SetProperty(ref _isUnitNonStrip, value);
            }
        }
        public bool IsProductNameFocused
        {
            get
            {
                return _isProductNameFocused;
            }
            set
            {
                SetProperty(ref _isProductNameFocused, value);
            }
        }
        public ICommand OpenPartyListCommand
        {
            get
            {
                if (_openPartyListCommand == null)
                {
                    _openPartyListCommand = new RelayCommand(OpenPartyList, param => true);
                }
                return _openPartyListCommand;
            }
            set
            {
                SetProperty(ref _openPartyListCommand, value);
            }
        }
        /// <summary>
        /// The search opens only when a supplier is wanted. The chosen partner fills both the
        /// supplier name and the Id on Item.
        /// </summary>
        private void OpenPartyList(object obj)
        {

            _transactionTypes = TransactionType.Sale;
            try
            {
                if (SelectIsSupplier != "Yes")
                {
                    return;
                }
                log.Debug("New " + ItemName + " button");
                PartnerEntity item = new PartnerEntity();
                PartySearchViewModel model = new PartySearchViewModel(_transactionTypes, _manageProducts, _managePartner);
                var editItemWindow = new SearchableItemWindow { DataContext = model };
                CommonAldavel.TopMostWindow(editItemWindow);
                editItemWindow.ShowDialog();
                if (model.SelectedItem != null)
                {
                    SupplierName = model.SelectedItem.Name;
                    SupplierId = model.SelectedItem.Id;
                }

            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-NewItem", ex);
            }
        }
        public string SupplierId
        {
            get
            {
                return _SupplierId;
            }
            set
            {
                SetProperty(ref _SupplierId, value);
                Item.SupplierId = value;
            }
        }
        public Visibility CompanyNameVisibility
        {
            get
            {
                return _companyNameVisibility;
            }
            set
            {
                SetProperty(ref _companyNameVisibility, value);
            }
        }
        /// <summary>
        /// Only "Yes" and "No" change Item and the company-name visibility; any other value is
        /// stored without touching Item.
        /// </summary>
        public string SelectIsSupplier
        {
            get
            {
                return _selectIsSupplier;
            }
            set
            {
                if (value == "Yes")
                {
                    Item.IsSupplierName = true;
                    CompanyNameVisibility = Visibility.Visible;
                }
                if (value == "No")
                {
                    Item.IsSupplierName = false;
                    CompanyNameVisibility = Visibility.Collapsed;
                }
                SetProperty(ref _selectIsSupplier, value);
            }
        }
        public List<string> SupplierList
        {
            get
            {
                return _supplierList;
            }
            set
            {
                SetProperty(ref _supplierList, value);
            }
        }
        public ObservableCollection<CustomList<string, string>> CategoryList
        {
            get
            {
                return _categoryList;
            }
            set
            {
                SetProperty(ref _categoryList, value);
            }
        }
        public string SelectUnit
        {
            get
            {
                return _selectUnit;
            }
            // The unit is written to Item before the property changes, so the checks below see the
            // new value.
            set
            {
                Item.Unit = value;
                SetProperty(ref _selectUnit, value);
                OpeningStockPcsText = "OpeningStock (Quantity):";
                if (Item.Unit == Unit.Strip.ToString())
                {
                    DoseText = "MG";
                    IsUnitStrip = Visibility.Visible;
                    IsUnitNonStrip = Visibility.Visible;
                }
                else if (Item.Unit == Unit.Strip.ToString())
                {
                    DoseText = "MG";
                    IsUnitStrip = Visibility.Visible;
                    IsUnitNonStrip = Visibility.Visible;
                }
            }
        }
        public string SelectSecondUnit
        {
            get
            {
                return _selectSecondUnit;
            }
            set
            {
                if (Enum.TryParse(value, out Unit secondUnit))
                    Item.SecondUnit = secondUnit;
                SetProperty(ref _selectSecondUnit, value);

            }
        }

        public string Craditorcashstrig
        {
            get
            {
                return _craditorcashstrig;
            }
            set
            {
                SetProperty(ref _craditorcashstrig, value);
            }
        }
        public string SelectGSTTaxSlab
        {
            get
            {
                return _selectGSTTaxSlab;
            }
            set
            {
                // Empty text leaves the slab on Item unchanged. A name that is not a slab makes
                // Enum.Parse throw.
                if (string.IsNullOrEmpty(value) == false)
                {
                    Item.GSTTaxSlab = (GSTTaxSlabEnum)Enum.Parse(typeof(GSTTaxSlabEnum), value);
                }

                SetProperty(ref _selectGSTTaxSlab, value);
            }
        }
        public string DefaultGSTTaxSlab
        {
            get
            {
                return _defaultGSTTaxSlab;
            }
            set
            {
                SetProperty(ref _defaultGSTTaxSlab, value);
            }
        }
        public bool AreAllPriceSame
        {
            get
            {
                return _areAllPriceSame;
            }
            set
            {
                SetProperty(ref _areAllPriceSame, value);
            }
        }

        public string SelectIsTaxIncludedInCostPrice
        {
            get
            {
                return _selectIsTaxIncludedInCostPrice;
            }
            set
            {
                // The flag is changed only when it differs. Writing it unconditionally would call
                // ShowTaxInCostPrice, which writes this property again.
                if (value == TaxInfo.WithTax.ToString())
                {
                    Item.IsTaxIncludedInCostPrice = true;
                    if (ShowTaxInCostPrice == false)
                    {
                        ShowTaxInCostPrice = true;
                    }
                }
                else
                {
                    Item.IsTaxIncludedInCostPrice = false;
                    if (ShowTaxInCostPrice == true)
                    {
                        ShowTaxInCostPrice = false;
                    }
                }

                SetProperty(ref _selectIsTaxIncludedInCostPrice, value);
            }
        }

        public string SelectIsTaxIncludedInSalePrice
        {
            get
            {
                return _selectIsTaxIncludedInSalePrice;
            }
            set
            {
                // The flag is changed only when it differs, so the mutual update with
                // ShowTaxInSellPrice ends after one pass.
                if (value == TaxInfo.WithTax.ToString())
                {
                    Item.IsTaxIncludedInSellPrice = true;
                    if (ShowTaxInSellPrice == false)
                    {
                        ShowTaxInSellPrice = true;
                    }
                }
                else
                {
                    Item.IsTaxIncludedInSellPrice = false;
                    if (ShowTaxInSellPrice == true)
                    {
                        ShowTaxInSellPrice = false;
                    }
                }
                SetProperty(ref _selectIsTaxIncludedInSalePrice, value);
            }
        }

        public bool ShowTaxInSellPrice
        {
            get
            {
                return _showTaxInSellPrice;
            }
            // This setter and SelectIsTaxIncludedInSalePrice each update the other. The loop
            // settles after one round trip, because the other setter only writes back here when
            // the flag actually differs.
            set
            {
                SetProperty(ref _showTaxInSellPrice, value);
                if (value == true)
                {
                    SelectIsTaxIncludedInSalePrice = TaxInfo.WithTax.ToString();
                }
                else
                {
                    SelectIsTaxIncludedInSalePrice = TaxInfo.WithoutTax.ToString();
                }
            }
        }
        public bool ShowTaxInCostPrice
        {
            get
            {
                return _showTaxInCostPrice;
            }
            // Paired with SelectIsTaxIncludedInCostPrice the same way: the text choice and this
            // flag always end up agreeing, and the recursion stops once they match.
            set
            {
                SetProperty(ref _showTaxInCostPrice, value);
                if (value == true)
                {
                    SelectIsTaxIncludedInCostPrice = TaxInfo.WithTax.ToString();
                }
                else
                {
                    SelectIsTaxIncludedInCostPrice = TaxInfo.WithoutTax.ToString();
                }
            }
        }
        public List<string> TaxList
        {
            get
            {
                return _taxList;
            }
            set
            {
                SetProperty(ref _taxList, value);
            }
        }

        public List<string> ProductTypeList
        {
            get
            {
                return _productTypeList;
            }
            set
            {
                SetProperty(ref _productTypeList, value);
            }
        }
        public string SelectProductType
        {
            get
            {
                return _selectProductType;
            }
            set
            {
                SetProperty(ref _selectProductType, value);
                // Enum.Parse throws when the text is not a ProductType name.
                Item.ProductType = (ProductType)Enum.Parse(typeof(ProductType), _selectProductType);
            }
        }
        public List<string> UnitList
        {
            get
            {
                return _unitList;
            }
            set
            {
                SetProperty(ref _unitList, value);
            }
        }

        public List<string> CraditorCash
        {
            get
            {
                return _CraditorCash;
            }
            set
            {
                SetProperty(ref _CraditorCash, value);
            }
        }
        public List<string> GSTTaxSlabList
        {
            get
            {
                return _GSTTaxSlabList;
            }
            set
            {
                SetProperty(ref _GSTTaxSlabList, value);
            }
        }
        public ObservableCollection<BindableTransactionBodyListEntity> TransactionBody
        {
            get
            {
                if (_transactionBody == null)
                {
                    _transactionBody = new ObservableCollection<BindableTransactionBodyListEntity>();
                }
                return _transactionBody;
            }
            set
            {
                SetProperty(ref _transactionBody, value);
            }
        }

        private void FocusNewRowCompanyCheckBox()
        {
            if (_CompanyNameCheckbox == false)
            {
                if (TransactionBody != null)
                {
                    if (TransactionBody.Count > 0)
                    {
                        if (SelectedBody == null)
                        {
                            SelectedBody = TransactionBody[0];
                        }
                        else
                        {
                            SelectedBody = TransactionBody[SelectedBody.Index + 1];
                        }
                    }
                }
            }
        }
        public ICommand FocusNewRowCommandOnCompanyNameCheckBox
        {
            get
            {
                _focusNewRowCommandOnCompanyNameCheckBox = new RelayCommand(param => FocusNewRowCompanyCheckBox());
                return _focusNewRowCommandOnCompanyNameCheckBox;
            }
        }
        public bool CompanyNameCheckbox
        {
            get
            {
                return _CompanyNameCheckbox;
            }
            set
            {
                SetProperty(ref _CompanyNameCheckbox, value);
            }
        }

        public string CompanyName
        {
            get
            {
                return _CompanyName;
            }
            set
            {
                SetProperty(ref _CompanyName, value);
            }
        }
        public string ProductCode
        {
            get
            {
                return _productCode;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (_manageProductCodes.ListProductCodes(value).Count > 0)
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Product Code Already Exist.");
                        return;
                    }
                }

                Item.Code = value;
                SetProperty(ref _productCode, value);
            }
        }
        public string Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                // Invalid input leaves the old text in place. Item.Weight is taken from this text
                // only at save time.
                if (!CommonFunc.IsValidDecimal(value, out decimal outValue))
                {
                    NotificationProvider.Error("Weight", "Please enter valid decimal value for weight");
                    return;
                }
                else
                {
                    SetProperty(ref _weight, value);
                }
            }

        }
        /// <summary>
        /// Marks the save as coming from import, which turns the duplicate-name prompt into a plain
        /// rejection.
        /// </summary>
        public bool DoSave()
        {
            isActionFromExcelImport = true;
            return Save("");
        }
        /// <summary>
        /// Saves the product. The parameter "CreateCopy" saves the current fields as a new product.
        /// It returns false when validation fails or the store reports failure.
        /// </summary>
        protected override bool Save(object parameter)
        {
            log.Debug("Save " + ItemName);
            // A copy gets a fresh Id at save time. When duplicates are not allowed, " Copy" is
            // added so the name check below can pass.
            if (parameter != null && parameter.ToString() == "CreateCopy")
            {
                isPreviousActionCreateCopy = true;
                NewRecord = true;
                Item.Id = null;
                if (_allowDuplicate)
                {
                    Item.Name = $"{Item.Name}";

                }
                else
                {
                    Item.Name = $"{Item.Name} Copy";

                }
            }
            else if (isPreviousActionCreateCopy == true)
            {
                NewRecord = false;
            }
            if (CommonFunc.IsMedicalStore(Common.CommonInfo.StoreType) && ShowExpiryDate)
            {
                string msg;
                if (!string.IsNullOrEmpty(_expiryDate) && !CommonFunc.ValidateExpiryDate(Item.ExpiryDate, out msg))
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, msg);
                    return false;
                }
            }
            // This can insert a new category or subcategory before any validation below. A failed
            // save may therefore still leave the new category in the store.
            if (!string.IsNullOrEmpty(_categoryText))
            {
                GetSelectedCategory(_categoryText);
            }
            if (!string.IsNullOrEmpty(_subcategoryText))
            {
                GetSelectedSubcategory(_subcategoryText);
            }



            if (string.IsNullOrEmpty(Item.Name))
            {
                NotificationProvider.Error((NewRecord ? "New" : "Edit") + " product error", "Product name can't be blank.");
                return false;
            }
            if (Item.Pack == null)
            {
                Item.Pack = "";
            }

            if (string.IsNullOrEmpty(Item.Discount.ToString()))
            {
                Item.Discount = 0;
            }
            // A charge with the same name, category and subcategory is always rejected, whatever
            // AllowDuplicate says.
            if (Item.ProductType == ProductType.Charge && _manageProducts.IsProductAlreadyExistByNameOnly(Item.Id, Item.Name,Item.CategoryId,Item.SubCategoryId).Count > 0)
            {
                NotificationProvider.Error(" Charge error", "This charge already added.");
                return false;
            }

            if (Item.ProductType == ProductType.Product && _manageProducts.IsProductAlreadyExistByNameOnly(Item.Id, Item.Name, Item.CategoryId, Item.SubCategoryId).Count > 0)
            {
                // With duplicates allowed, an interactive save asks for confirmation. A save
                // started by DoSave, used for import, has nobody to ask, so it rejects instead.
                if (_allowDuplicate)
                {
                    if (!isActionFromExcelImport)
                    {
                        if (MessageBox.Show("Product with same name already exist. Do you want to add again?", Common.CommonInfo.Caption, MessageBoxButton.YesNo) == MessageBoxResult.No)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Product with same name already exist-->" + Item.Name);
                        return false;
                    }

                }
                else
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "Product with same name already exist-->" + Item.Name);
                    return false;
                }

            }
            if (!string.IsNullOrEmpty(Item.Code) && _manageProducts.IsProductCodeAlreadyExist(Item.Code, Item.Id))
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, $"Product code ({Item.Code}) already exist for ." + Item.Name);
                return false;
            }
            if (Item.SupplierId == null)
            {
                Item.SupplierId = null;
            }
            if (Item.SupplierName == null)
            {
                Item.SupplierName = "";
            }
            if (Item.Unit == null)
            {
                Item.Unit = "";            
            }
            // Text that cannot be parsed gives a remaining quantity of 0.
            decimal.TryParse(_openingStock, out decimal outValue);
            Item.RemainingQuantity = outValue;
            if (Item.AverageCostPrice == null)
            {
                Item.AverageCostPrice = Item.CostPrice;
            }
            Item.Weight = Convert.ToDecimal(_weight);
            ProductCategoryEntity productCategoryEntity = GetProductCategoryEntity();
            ProductSubCategoryEntity productSubCategoryEntity = GetProductSubCategoryEntity(productCategoryEntity);
            // A subcategory is only accepted together with a category; this case stops the save
            // without a message here.
            if (string.IsNullOrEmpty(_categoryText) && !string.IsNullOrEmpty(_subcategoryText))
            {
                return false;
            }
            bool ret = false;
            if (NewRecord)
            {

                Item.CreatedTime = DateTime.Now;
                // A new record keeps an Id it already has and gets a GUID only when it has none.
                if (string.IsNullOrEmpty(Item.Id))
                {
                    Item.Id = Guid.NewGuid().ToString();
                }
                // In a medical store, a product with a batch number on Item is saved without
                // codes, batches or category entities.
                if (CommonFunc.IsMedicalStore(Common.CommonInfo.StoreType) && !string.IsNullOrEmpty(Item.BatchNumber))
                {
                    ret = _manageProducts.NewProduct(Item);
                }
                else
                {
                    // Loaded batch numbers take priority. The codes are passed along with them,
                    // and may be null.
                    if (_batchNumberEntities != null)
                    {
                        ret = _manageProducts.NewProduct(Item, _productCodes?.ToList(), _batchNumberEntities?.ToList(), productCategoryEntity, productSubCategoryEntity);
                    }
                    else if (_productCodes == null || _productCodes.Count() < 1)
                    {
                        ret = _manageProducts.NewProduct(Item, productCategoryEntity, productSubCategoryEntity);
                    }
                    else
                    {
                        ret = _manageProducts.NewProduct(Item, _productCodes.ToList(), _batchNumberEntities?.ToList(), productCategoryEntity, productSubCategoryEntity);
                    }
                }
            }
            else
            {

                if (CommonFunc.IsMedicalStore(Common.CommonInfo.StoreType) && !string.IsNullOrEmpty(Item.BatchNumber))
                {

                    ret = _manageProducts.ModifyProduct(Item);
                }
                else
                {
                    if (_productCodes == null || _productCodes.Count() < 1)
                    {
                        if (_batchNumberEntities == null)
                        {
                            ret = _manageProducts.ModifyProduct(Item, productCategoryEntity, productSubCategoryEntity);
                        }
                        else
                        {
                            ret = _manageProducts.ModifyProduct(Item, null, _batchNumberEntities?.ToList(), productCategoryEntity, productSubCategoryEntity);
                        }
                    }
                    else
                    {
                        ret = _manageProducts.ModifyProduct(Item, _productCodes?.ToList(), _batchNumberEntities?.ToList(), productCategoryEntity, productSubCategoryEntity);
                    }
                }
            }
            // The snapshot is refreshed only on success, so Close still warns about unsaved
            // changes after a failed save.
            if (ret == false)
            {
                NotificationProvider.Error((NewRecord ? "New" : "Edit") + " product error", "Some issue with the product.");
            }
            else
            {
                _isEdit = false;
                _productListEntity = _commonFuncDI.Clone<ProductListEntity>(Item);
            }
            // IsMultiUser is compared as text. The sync is started without waiting, so Save
            // returns before it finishes and sync errors do not reach the caller.
            if (_fileConfig.IsMultiUser == "false")
            {
                var syncHelper = new SyncHelper(_fileConfig, _managePartner, _manageCompanyInformation, _manageProducts, _manageTransactions, _manageLogin);
                Task.Run(async () => { await syncHelper.SyncDatabaseAsync(); });
            }
            return ret;
        }

        public ICommand DocumentCommand
        {
            get
            {
                if (_documentCommand == null)
                {
                    _documentCommand = new RelayCommand(ExecuteDocumentCommand, b => true);
                }

                return _documentCommand;
            }
        }
        void ExecuteDocumentCommand(object obj)
        {
            try
            {
                log.Info($"Document command in Edit Product");
                UiServices.SetBusyState();


                // The viewer is opened without a dialog, so this screen stays usable while it is
                // open.
                var viewModel = new DocumentViewerViewModel(DocumentType.Party, Item.Id);

                var documentViewer = new DocumentViewer { DataContext = viewModel };
                viewModel.RefrenceId = Item.Id;
                viewModel.DocumentType = DocumentType.Party;
                viewModel.OnClose += ViewModel_OnClose;

                documentViewer.WindowState = WindowState.Maximized;
                documentViewer.Show();
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }


        }
        private void ViewModel_OnClose(List<ImageModel> images)
        {

        }

        /// <summary>
        /// Looks the category up by name and creates it in the store when it is missing, so that
        /// Save can always attach an Id.
        /// </summary>
        private void GetSelectedCategory(string text)
        {
            var category = _manageProductCategory.GetCategoryByName(text);
            if (category != null && category.Id != null)
            {
                _selectedCategory = new CustomList<string, string>() { DisplayName = category.Category, Value = category.Id };
                return;
            }
            string id = Guid.NewGuid().ToString();
            _manageProductCategory.NewProductCategory(new ProductCategoryEntity() { Category = text, Id = id });
            _selectedCategory = new CustomList<string, string>() { DisplayName = text, Value = id };
        }
        /// <summary>
        /// The new subcategory is linked to the category resolved just before, which Save does
        /// first.
        /// </summary>
        private void GetSelectedSubcategory(string text)
        {
            var subCategory = _manageProductsSubCategories.GetProductSubCategoryByName(text);
            if (subCategory != null)
            {
                _selectedSubcategory = new CustomList<string, string>() { DisplayName = subCategory.Name, Value = subCategory.Id };
                return;
            }
            string id = Guid.NewGuid().ToString();
            _manageProductsSubCategories.NewProductSubCategory(new ProductSubCategoryEntity() { CategoryId = _selectedCategory?.Value, Name = text, Id = id });
            _selectedSubcategory = new CustomList<string, string>() { DisplayName = text, Value = id };
        }
        /// <summary>
        /// Returns null when no subcategory was given. It needs a category, and a subcategory not
        /// found by name is returned without an Id.
        /// </summary>
        private ProductSubCategoryEntity GetProductSubCategoryEntity(ProductCategoryEntity productCategoryEntity)
        {
            if (_selectedSubcategory == null && string.IsNullOrEmpty(_subcategoryText))
            {
                return null;
            }
            if (productCategoryEntity == null)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Please Add Category First.");
                return null;
            }

            if (_selectedSubcategory == null)
            {
                var subCategory = _manageProductsSubCategories.GetProductSubCategoryByName(_subcategoryText);
                if (subCategory != null)
                {
                    _selectedSubcategory = new CustomList<string, string>() { DisplayName = subCategory.Name, Value = subCategory.Id };
                }
            }
            ProductSubCategoryEntity subCategoryEntity = null;
            if (_selectedSubcategory == null)
            {
                subCategoryEntity = new ProductSubCategoryEntity() { Name = _subcategoryText, CategoryId = productCategoryEntity.Id };
            }
            else
            {
                subCategoryEntity = new ProductSubCategoryEntity() { Name = _selectedSubcategory.DisplayName, CategoryId = productCategoryEntity.Id, Id = _selectedSubcategory.Value };
            }
            subCategoryEntity.CompanyId = _commonFuncDI.GetSelectedCompanyId();
            return subCategoryEntity;
        }
        /// <summary>
        /// Returns null only when there is neither a selection nor typed text. A category not found
        /// by name is returned without an Id.
        /// </summary>
        private ProductCategoryEntity GetProductCategoryEntity()
        {
            if (_selectedCategory == null)
            {
                if (string.IsNullOrEmpty(_selectedCategory?.Value) && string.IsNullOrEmpty(_categoryText))
                {
                    return null;
                }
            }
            ProductCategoryEntity productCategoryEntity = null;
            ProductCategoryEntity find = _manageProductCategory.GetCategoryByName(_categoryText);
            if (find != null)
            {
                if (_selectedCategory == null)
                {
                    _selectedCategory = new CustomList<string, string>() { DisplayName = find.Category, Value = find.Id };
                }
            }
            if (_selectedCategory == null || _selectedCategory.Value == null)
            {
                productCategoryEntity = new ProductCategoryEntity() { Category = _categoryText };
            }
            else
            {
                productCategoryEntity = new ProductCategoryEntity() { Category = _selectedCategory.DisplayName, Id = _selectedCategory.Value };
            }
            productCategoryEntity.CompanyId = _commonFuncDI.GetSelectedCompanyId();
            return productCategoryEntity;
        }

        /// <summary>
        /// AreEqual returning true means nothing changed since the last load or save, so the window
        /// closes without a prompt.
        /// </summary>
        protected override bool Close(object parameter)
        {
            if (_productListEntity != null)
            {
                _isEdit = _commonFuncDI.AreEqual(_productListEntity, Item);
            }
            if (_isEdit == true)
            {
                return CloseFinally(parameter);
            }
            if (MessageBox.Show("Exit Without Save?", Common.CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                return CloseFinally(parameter);
            }
            return false;
        }

        /// <summary>
        /// A window passed as the parameter is closed directly. Otherwise the flag asks the base
        /// window to close itself.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is Window)
                {
                    (parameter as Window).Close();
                }
            }
            else
            {
                CloseWindowFlag = true;
            }
            return true;
        }
        /// <summary>
        /// The visibility flags are reread only when the settings window returns true.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            var model = new Red_Inventory_Management.ViewModel.SettingEditProductViewModel(_commonFuncDI, Item, newRecord: true, itemName: "Setting");
            model.WindowState = WindowState.Maximized;
            var editItemWindow = new EditItemWindow { DataContext = model };
            CommonAldavel.TopMostWindow(editItemWindow);
            if (editItemWindow.ShowDialog() == true)
            {
                ReadVisibility();
            }
            return true;
        }

        public bool AllowDuplicate
        {
            get
            {
                return _allowDuplicate;
            }
            set
            {
                SetProperty(ref _allowDuplicate, value);
            }
        }
        public ICommand UploadImageCommand
        {
            get
            {
                if (_uploadImageCommand == null)
                {
                    _uploadImageCommand = new RelayCommand(UploadImage);
                }
                return _uploadImageCommand;
            }
            set
            {
                SetProperty(ref _uploadImageCommand, value);
            }
        }
        /// <summary>
        /// The file is copied into the Temp folder under the system path, replacing any file with
        /// the same name. Item keeps the bytes of that copy, and any error is only logged.
        /// </summary>
        public void UploadImage(object parameter)
        {

            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();


                if (openFileDialog.ShowDialog() == true)
                {
                    Filepath = openFileDialog.FileName;
                    FileName = Path.GetFileName(Filepath);
                    var path1 = Common.CommonInfo.SystemFilePath + @"\Temp";
                    var path2 = FileName;
                    if (File.Exists(path1 + @"\" + FileName))
                    {
                        File.Delete(path1 + @"\" + FileName);
                    }
                    File.Copy(Filepath, path1 + @"\" + FileName, true);
                    var imagepath = path1 + @"\" + FileName;
                    Imagepathtodisplayxmal = WPFBasedCommon.ConvertToBitmapImage(imagepath);
                    var bytes = File.ReadAllBytes(imagepath);
                    Item.Image = bytes;


                }



            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        public BitmapImage Imagepathtodisplayxmal
        {
            get
            {
                return _imagepathtodisplayxmal;
            }
            set
            {
                SetProperty(ref _imagepathtodisplayxmal, value);
            }
        }
    }

}
