/*
 * Backs a settings dialog that chooses which product-entry fields are shown and which defaults
 * apply (unit, HSN code, GST slab). These choices are stored as child elements of a ProductEdit
 * node in an XML settings file, one file per store type. The constructor picks one of three
 * readers by comparing the current store type with the Mandi and Medical_Store enum descriptions,
 * and each reader copies element attributes into bound properties. Save calls SetVisibility, which
 * rebuilds the same elements from the backing fields and overwrites the file, then closes through
 * CloseFinally. Reading and writing must use identical element and attribute names, or a value
 * will not survive a round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;
using Common;
using CommonLib;
using Red_Inventory_Management.Model;
using log4net;
using Aldavel.Model;
using Aldavel.ViewModel;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Edits a ProductListEntity through the inherited Item, ItemName and SetProperty. Of the item
    /// itself, only IsTaxIncludedInSellPrice is read or written here; every other member holds
    /// display configuration for the product editor.
    /// </summary>
    class SettingEditProductViewModel : EditItemModel<EntityLayer.ProductListEntity>
    {
        /// <summary>
        /// Logger for this type; Save writes a debug line with it, and the constructor's catch
        /// block logs failures through it.
        /// </summary>
        private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Global var

        /// <summary>
        /// Assigned first in the constructor, because every reader and SetVisibility use it to
        /// resolve the settings file name and for several attribute reads and writes.
        /// </summary>
        private CommonLib.ICommonFuncDI _commonFuncDI;
        private bool _showAmountAfterDiscount;
        private List<string> _taxList;
        private string _searchKeyword;
        /// <summary>
        /// Holds the TaxInfo name (WithTax or WithoutTax) chosen in the selector. Writing this
        /// public field directly skips the property setter, so neither
        /// Item.IsTaxIncludedInSellPrice nor ShowTaxInSellPrice would follow.
        /// </summary>
        public string _selectIsTaxIncludedInSellPrice;
        /// <summary>
        /// These initial values survive only when the settings file does not exist, because each
        /// reader returns early in that case. When the file exists but an element is missing, the
        /// reader's default argument (false unless true is passed) replaces them.
        /// </summary>
        private bool _showHsnCode = true;
        private bool _showCommission = true;
        private bool _allowDuplicate = true;
        private bool _showTaxInSellPrice;
        private bool _showCompanyName = true;
        private bool _showPacking = true;
        private bool _showPurchaseWithOrWithoutTax;
        private bool _showCostPrice = true;
        private bool _showMRP = true;
        private bool _selectedAllPriceAreSame = true;
        private bool _showFristUnit = true;
        private bool _showProductCode;
        private bool _showProductSubcategory;
        private bool _showDiscount = true;
        private bool _showSaleWithOrWithoutTax;
        private bool _showSecondUnit;
        private bool _showProductType = true;
        private string _defaultHSNCode;
        private string _defaultUnit;
        private bool _showWholeSellPriceB = true;
        private bool _showWholeSellPriceC = true;
        private bool _showAlias = true;
        private bool _showBatchNumber;
        private bool _showOpeningStock;
        private bool _showQuantity;
        private bool _showExpiryDate = true;
        private bool _showMFGDate = true;
        private bool _showAdCess = true;
        private bool _showImage = true;
        private bool _showSizeName = true;
        private bool _showBrandName = true;
        private bool _showWeight = true;
        private bool _showGSTTaxSlabField;
        /// <summary>
        /// Name of a GSTTaxSlabEnum member, persisted in the value attribute of the DefaultTaxSlab
        /// element.
        /// </summary>
        public string _selectGSTTaxSlab;
        private bool _showProductCategory = true;
        private List<string>? _GSTTaxSlabList;
        /// <summary>
        /// Label/value pairs for Show/Hide selectors; the view shows the string while the bool goes
        /// to the bound Show… property.
        /// </summary>
        public List<CustomList<string, bool>> _customListShowHide = new() { new CustomList<string, bool>("Show", true), new CustomList<string, bool>("Hide", false) };
        /// <summary>
        /// Same pairing with Yes/No labels, for settings phrased as a question rather than as
        /// visibility.
        /// </summary>
        public List<CustomList<string, bool>> _customListYesNo = new() { new CustomList<string, bool>("Yes", true), new CustomList<string, bool>("No", false) };
        /// <summary>
        /// Plain true/false choice list exposed through Bools.
        /// </summary>
        public List<bool> bools = new() { true, false };
        private bool _showAveragePurchasePrice = true;
        #endregion

        #region Global Properties

        public bool ShowAmountAfterDiscount {
            get { return _showAmountAfterDiscount; }
            set { _showAmountAfterDiscount = value; }
        }

        public List<string> TaxList {
            get { return _taxList; }
            set { SetProperty(ref _taxList, value); }
        }

        public string SearchKeyword {
            get { return _searchKeyword; }
            set { SetProperty(ref _searchKeyword, value); }
        }

        /// <summary>
        /// Any value other than the exact WithTax name, including null or WithoutTax, counts as
        /// "without tax" and clears Item.IsTaxIncludedInSellPrice. ShowTaxInSellPrice is reassigned
        /// only when it disagrees. That guard ends the mutual calls with its setter: selecting
        /// "WithTax" while it is false sets it true, its setter calls back here with "WithTax", and
        /// the guard now sees true and stops.
        /// </summary>
        public string SelectIsTaxIncludedInSellPrice {
            get { return _selectIsTaxIncludedInSellPrice; }
            set {
                if (value == CommonLib.TaxInfo.WithTax.ToString()) {
                    Item.IsTaxIncludedInSellPrice = true;
                    if (ShowTaxInSellPrice == false) {
                        ShowTaxInSellPrice = true;
                    }
                } else {
                    Item.IsTaxIncludedInSellPrice = false;
                    if (ShowTaxInSellPrice) {
                        ShowTaxInSellPrice = false;
                    }
                        
                }
                // The backing field is updated last, so the item flag and ShowTaxInSellPrice are
                // already in step when change notification for the selector fires.
                SetProperty(ref _selectIsTaxIncludedInSellPrice, value);
            }
        }

        /// <summary>
        /// Mirror of SelectIsTaxIncludedInSellPrice as a bool; stored in the visibility attribute
        /// of the SelectIsTaxIncludedInSellPrice element.
        /// </summary>
        public bool ShowTaxInSellPrice {
            get { return _showTaxInSellPrice; }
            set { 
                // SetProperty must run before the selector is reassigned. The selector's guard
                // reads ShowTaxInSellPrice; with the old value still in the field, it would assign
                // this property again and recurse without end.
                SetProperty(ref _showTaxInSellPrice, value);
                if(value) {
                    SelectIsTaxIncludedInSellPrice = CommonLib.TaxInfo.WithTax.ToString();
                }
                else {
                    SelectIsTaxIncludedInSellPrice = CommonLib.TaxInfo.WithoutTax.ToString();
                }
            }
        }



        public bool ShowPurchaseWithOrWithoutTax {
            get { return _showPurchaseWithOrWithoutTax; }
            set { SetProperty(ref _showPurchaseWithOrWithoutTax, value); }
        }

        public bool ShowProductCode {
            get { return _showProductCode; }
            set { SetProperty(ref _showProductCode, value); }
        }

        public bool ShowProductSubcategory {
            get { return _showProductSubcategory; }
            set { SetProperty(ref _showProductSubcategory, value); }
        }



        public bool ShowSaleWithOrWithoutTax {
            get { return _showSaleWithOrWithoutTax; }
            set { SetProperty(ref _showSaleWithOrWithoutTax, value); }
        }

        public bool ShowHsnCode {
            get { return _showHsnCode; }
            set { SetProperty(ref _showHsnCode, value); }
        }

        public bool ShowCommission {
            get { return _showCommission; }
            set { SetProperty(ref _showCommission, value); }
        }

        public bool AllowDuplicate {
            get { return _allowDuplicate; }
            set { SetProperty(ref _allowDuplicate, value); }
        }

        public bool ShowCompanyName {
            get { return _showCompanyName; }
            set { SetProperty(ref _showCompanyName, value); }
        }

        public bool ShowSecondUnit {
            get { return _showSecondUnit; }
            set { SetProperty(ref _showSecondUnit, value); }
        }

        public bool ShowPacking {
            get { return _showPacking; }
            set { SetProperty(ref _showPacking, value); }
        }

        public bool ShowCostPrice {
            get { return _showCostPrice; }
            set { SetProperty(ref _showCostPrice, value); }
        }

        public bool ShowMRP {
            get { return _showMRP; }
            set { SetProperty(ref _showMRP, value); }
        }

        /// <summary>
        /// Persisted as the AreAllPriceSame element rather than under the property's own name.
        /// </summary>
        public bool SelectedAllPriceAreSame {
            get { return _selectedAllPriceAreSame; }
            set { SetProperty(ref _selectedAllPriceAreSame, value); }
        }

        public bool ShowFristUnit {
            get { return _showFristUnit; }
            set { SetProperty(ref _showFristUnit, value); }
        }

        public bool ShowDiscount {
            get { return _showDiscount; }
            set { SetProperty(ref _showDiscount, value); }
        }

        /// <summary>
        /// Kept in the value attribute of the ShowHsnCode element, the same element whose
        /// visibility attribute holds ShowHsnCode; both readers and SetVisibility address that one
        /// element twice.
        /// </summary>
        public string DefaultHSNCode {
            get { return _defaultHSNCode; }
            set { SetProperty(ref _defaultHSNCode, value); }
        }

        /// <summary>
        /// Readers fall back to "PCS" when the element is absent. SetVisibility skips writing while
        /// this is null, so a unit already in the file is kept.
        /// </summary>
        public string DefaultUnit {
            get { return _defaultUnit; }
            set { SetProperty(ref _defaultUnit, value); }
        }

        public bool ShowProductType {
            get { return _showProductType; }
            set { SetProperty(ref _showProductType, value); }
        }

        public bool ShowWholeSellPriceB {
            get { return _showWholeSellPriceB; }
            set { SetProperty(ref _showWholeSellPriceB, value); }
        }

        public bool ShowWholeSellPriceC {
            get { return _showWholeSellPriceC; }
            set { SetProperty(ref _showWholeSellPriceC, value); }
        }

        public bool ShowAlias {
            get { return _showAlias; }
            set { SetProperty(ref _showAlias, value); }
        }

        public bool ShowBatchNumber {
            get { return _showBatchNumber; }
            set { SetProperty(ref _showBatchNumber, value); }
        }

        public bool ShowOpeningStock {
            get { return _showOpeningStock; }
            set { SetProperty(ref _showOpeningStock, value); }
        }

        public bool ShowQuantity {
            get { return _showQuantity; }
            set { SetProperty(ref _showQuantity, value); }
        }
        
        public bool ShowExpiryDate {
            get { return _showExpiryDate; }
            set { SetProperty(ref _showExpiryDate, value); }
        }

        public bool ShowMFGDate {
            get { return _showMFGDate; }
            set { SetProperty(ref _showMFGDate, value); }
        }

        public bool ShowAdCess {
            get { return _showAdCess; }
            set { SetProperty(ref _showAdCess, value); }
        }

        public bool ShowImage {
            get { return _showImage; }
            set { SetProperty(ref _showImage, value); }
        }

        public bool ShowSizeName {
            get { return _showSizeName; }
            set { SetProperty(ref _showSizeName, value); }
        }

        public bool ShowBrandName {
            get { return _showBrandName; }
            set { SetProperty(ref _showBrandName, value); }
        }

        public bool ShowWeight {
            get { return _showWeight; }
            set { SetProperty(ref _showWeight, value); }
        }

        public bool ShowProductCategory {
            get { return _showProductCategory; }
            set { SetProperty(ref _showProductCategory, value); }
        }
        public List<CustomList<string, bool>> CustomListShowHide {
            get { return _customListShowHide; }
            set { SetProperty(ref _customListShowHide, value); }
        }
        public List<CustomList<string, bool>> CustomListYesNo {
            get { return _customListYesNo; }
            set { SetProperty(ref _customListYesNo, value); }
        }
        public List<bool> Bools {
            get { return bools; }
            set { SetProperty(ref bools, value); }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Construction order matters. The DI helper is stored first, the tax selector is seeded
        /// from the item, and then the file values are applied. A reader that sets
        /// ShowTaxInSellPrice can therefore override the item's own flag.
        /// </summary>
        public SettingEditProductViewModel(CommonLib.ICommonFuncDI commonFuncDI, EntityLayer.ProductListEntity item, bool newRecord, string itemName) : base(item, newRecord, itemName)
        {
            try
            {
                _commonFuncDI = commonFuncDI;
                // Fills the tax selector's choices; the setter at SelectIsTaxIncludedInSellPrice
                // compares against TaxInfo names, so these entries must be the enum names.
                TaxList = CommonFunc.GetEnumValues(typeof(CommonLib.TaxInfo));
                // Initial sync from the edited item. Setting the selector also sets
                // ShowTaxInSellPrice, so the two agree before any file value is read.
                SelectIsTaxIncludedInSellPrice = Item.IsTaxIncludedInSellPrice ? CommonLib.TaxInfo.WithTax.ToString() : CommonLib.TaxInfo.WithoutTax.ToString();
                // Collapsed while this dialog is open; CloseFinally sets it back to Visible.
                SettingVisibility = Visibility.Collapsed;
                // The store type string is compared with the enum's description, not its name.
                // Example: a StoreType equal to the Mandi description runs ReadVisibilityForMandi,
                // and any store type matching neither branch uses ReadVisibilityForOther.
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Mandi))
                {
                    ReadVisibilityForMandi();
                }
                else if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                {
                    ReadVisibilityForMedical();
                }
                else
                {
                    ReadVisibilityForOther();
                }
                // Runs only if reading succeeded; an exception thrown by a reader jumps to the
                // catch and skips these last two steps, leaving GSTTaxSlabList null.
                HasMinimizeButton = false;
                GSTTaxSlabList = CommonFunc.GetEnumValues(typeof(GSTTaxSlabEnum));
            }
            catch (System.Exception ex)
            {
                // The exception is swallowed after logging, so the dialog still opens with
                // whatever properties were set before the failure.
                log.Error(ex.Message + "EditProductMedicalViewModel construtor");
            }
        }


        /// <summary>
        /// Applies Mandi settings. Apart from ShowGSTTaxSlabField, every flag read by the local
        /// ReadeAttr defaults to false when its element is missing, unlike the other two readers.
        /// </summary>
        private void ReadVisibilityForMandi()
        {
            string file = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            // With no file, nothing is read and the field initializers stay in effect.
            if (!File.Exists(file)) {
                return;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(file);
            // The XPath "//ProductEdit" takes the first ProductEdit element at any depth. If none
            // exists, the node is null and the local ReadeAttr returns each call's default.
            XmlNode xnProductEdit = xmlDoc.SelectSingleNode("//ProductEdit");

            // These three flags and the tax flag are read through the DI helper rather than the
            // local ReadeAttr, so their missing-element behaviour is the helper's.
            ShowPurchaseWithOrWithoutTax = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowPurchaseWithOrWithoutTax");
            ShowSaleWithOrWithoutTax = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowWithOrWithoutTax");
            ShowSecondUnit = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowSecondUnit");
            ShowWholeSellPriceC = ReadeAttr(xnProductEdit, "ShowWholeSellPriceC");
            ShowWholeSellPriceB = ReadeAttr(xnProductEdit, "ShowWholeSellPriceB");
            ShowDiscount =ReadeAttr(xnProductEdit, "ShowDiscount");
            ShowCompanyName = ReadeAttr(xnProductEdit, "ShowCompanyName");
            ShowPacking = ReadeAttr(xnProductEdit, "ShowPacking");
            ShowFristUnit = ReadeAttr(xnProductEdit, "ShowFristUnit");
            // Assigning ShowTaxInSellPrice also resets the selector and
            // Item.IsTaxIncludedInSellPrice, so the stored setting overrides what the item carried
            // in.
            ShowTaxInSellPrice = _commonFuncDI.ReadeAttr(xnProductEdit, "SelectIsTaxIncludedInSellPrice");
            ShowBatchNumber = ReadeAttr(xnProductEdit, "ShowBatchNumber");
            ShowOpeningStock = ReadeAttr(xnProductEdit, "ShowOpeningStock");
            ShowQuantity = ReadeAttr(xnProductEdit, "ShowQuantity");
            ShowExpiryDate = ReadeAttr(xnProductEdit, "ShowExpiryDate");
            ShowMFGDate = ReadeAttr(xnProductEdit, "ShowMFGDate");
            ShowAlias = ReadeAttr(xnProductEdit, "ShowAlias");
            ShowMRP = ReadeAttr(xnProductEdit, "ShowMRP");
            ShowProductCategory = ReadeAttr(xnProductEdit, "ShowProductCategory");
            ShowCostPrice = ReadeAttr(xnProductEdit, "ShowCostPrice");
            ShowHsnCode = ReadeAttr(xnProductEdit, "ShowHsnCode");
            ShowCommission = ReadeAttr(xnProductEdit, "ShowCommission");
            // AllowDuplicate uses the overload that reads a named attribute, here "value", instead
            // of "visibility"; a missing element gives false.
            AllowDuplicate = ReadeAttr(xnProductEdit, "AllowDuplicate", "value");
            ShowProductType = ReadeAttr(xnProductEdit, "ShowProductType");
            ShowAdCess = ReadeAttr(xnProductEdit, "ShowAdCess");
            ShowImage = ReadeAttr(xnProductEdit, "ShowImage");
            ShowSizeName = ReadeAttr(xnProductEdit, "ShowSizeName");
            // The element name is ShowBrand, not ShowBrandName, matching what SetVisibility
            // writes.
            ShowBrandName = ReadeAttr(xnProductEdit, "ShowBrand");
            ShowWeight = ReadeAttr(xnProductEdit, "ShowWeight");
            SelectedAllPriceAreSame = ReadeAttr(xnProductEdit, "AreAllPriceSame");
            DefaultUnit = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "DefaultUnit", "value", "PCS");
            ShowAveragePurchasePrice = ReadeAttr(xnProductEdit, "ShowAveragePrice");
            ShowProductSubcategory = ReadeAttr(xnProductEdit, "ShowProductSubcategory");
            ShowProductCode = ReadeAttr(xnProductEdit, "ShowProductCode");
            // The HSN default comes from the value attribute of the ShowHsnCode element; no
            // fallback is passed, so a missing value yields whatever the helper returns by
            // default.
            DefaultHSNCode = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "ShowHsnCode", "value");
            // Falls back to the Tax0 member name when DefaultTaxSlab or its value attribute is
            // absent.
            SelectGSTTaxSlab = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "DefaultTaxSlab", "value", GSTTaxSlabEnum.Tax0.ToString());
            ShowGSTTaxSlabField = ReadeAttr(xnProductEdit, "ShowGSTTaxSlabField", true);
        }

        /// <summary>
        /// Applies settings for every store type that is neither Mandi nor Medical_Store. When an
        /// element is missing, discount, company name, packing, first unit, opening stock,
        /// quantity, HSN code, commission, product type, GST slab field, cost price and MRP default
        /// to shown; the rest default to hidden.
        /// </summary>
        private void ReadVisibilityForOther()
        {
            string file = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            if (!File.Exists(file))
            {
                return;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(file);
            XmlNode xnProductEdit = xmlDoc.SelectSingleNode("//ProductEdit");
            ShowSaleWithOrWithoutTax = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowWithOrWithoutTax");
            ShowPurchaseWithOrWithoutTax = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowPurchaseWithOrWithoutTax");
            ShowSecondUnit = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowSecondUnit");
            ShowWholeSellPriceC = ReadeAttr(xnProductEdit, "ShowWholeSellPriceC");
            ShowWholeSellPriceB = ReadeAttr(xnProductEdit, "ShowWholeSellPriceB");
            ShowDiscount = ReadeAttr(xnProductEdit, "ShowDiscount", true);
            ShowCompanyName = ReadeAttr(xnProductEdit, "ShowCompanyName", true);
            ShowPacking = ReadeAttr(xnProductEdit, "ShowPacking", true);
            ShowFristUnit = ReadeAttr(xnProductEdit, "ShowFristUnit", true);
            ShowTaxInSellPrice = _commonFuncDI.ReadeAttr(xnProductEdit, "SelectIsTaxIncludedInSellPrice");
            ShowBatchNumber = ReadeAttr(xnProductEdit, "ShowBatchNumber");
            ShowOpeningStock = ReadeAttr(xnProductEdit, "ShowOpeningStock", true);
            ShowQuantity = ReadeAttr(xnProductEdit, "ShowQuantity", true);
            ShowExpiryDate = ReadeAttr(xnProductEdit, "ShowExpiryDate");
            ShowMFGDate = ReadeAttr(xnProductEdit, "ShowMFGDate");
            ShowAlias = ReadeAttr(xnProductEdit, "ShowAlias");
            ShowHsnCode = ReadeAttr(xnProductEdit, "ShowHsnCode", true);
            ShowCommission = ReadeAttr(xnProductEdit, "ShowCommission", true);
            AllowDuplicate = ReadeAttr(xnProductEdit, "AllowDuplicate", "value");
            ShowProductType = ReadeAttr(xnProductEdit, "ShowProductType", true);
            ShowAdCess = ReadeAttr(xnProductEdit, "ShowAdCess");
            ShowImage = ReadeAttr(xnProductEdit, "ShowImage");
            ShowSizeName = ReadeAttr(xnProductEdit, "ShowSizeName");
            ShowBrandName = ReadeAttr(xnProductEdit, "ShowBrand");
            ShowWeight = ReadeAttr(xnProductEdit, "ShowWeight");
            ShowProductCategory = ReadeAttr(xnProductEdit, "ShowProductCategory");
            ShowProductSubcategory = ReadeAttr(xnProductEdit, "ShowProductSubcategory");
            ShowProductCode = ReadeAttr(xnProductEdit, "ShowProductCode");
            ShowWholeSellPriceB = ReadeAttr(xnProductEdit, "ShowWholeSellPriceB");
            ShowWholeSellPriceC = ReadeAttr(xnProductEdit, "ShowWholeSellPriceC");
            DefaultHSNCode = (_commonFuncDI.ReadeAttrAsStr(xnProductEdit, "ShowHsnCode", "value"));
            SelectGSTTaxSlab = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "DefaultTaxSlab", "value", GSTTaxSlabEnum.Tax0.ToString());
            ShowGSTTaxSlabField = ReadeAttr(xnProductEdit, "ShowGSTTaxSlabField", true);
            ShowCostPrice = ReadeAttr(xnProductEdit, "ShowCostPrice", true);
            ShowMRP = ReadeAttr(xnProductEdit, "ShowMRP", true);
            ShowMRP = ReadeAttr(xnProductEdit, "ShowMRP", true);
            SelectedAllPriceAreSame = ReadeAttr(xnProductEdit, "AreAllPriceSame");
            DefaultUnit = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "DefaultUnit", "value", "PCS");
            ShowAveragePurchasePrice = ReadeAttr(xnProductEdit, "ShowAveragePrice");
        }

        /// <summary>
        /// Persisted under the ShowAveragePrice element.
        /// </summary>
        public bool ShowAveragePurchasePrice {
            get { return _showAveragePurchasePrice; }
            set { SetProperty(ref _showAveragePurchasePrice, value); }
        }

        /// <summary>
        /// Applies Medical_Store settings. Its defaults differ from the generic reader: wholesale
        /// prices B and C, batch number and expiry date default to shown, while commission defaults
        /// to hidden.
        /// </summary>
        private void ReadVisibilityForMedical() {
            string file = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            if (!File.Exists(file)) {
                return;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(file);
            XmlNode xnProductEdit = xmlDoc.SelectSingleNode("//ProductEdit");
            ShowPurchaseWithOrWithoutTax = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowPurchaseWithOrWithoutTax");
            ShowSaleWithOrWithoutTax = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowWithOrWithoutTax");
            ShowSecondUnit = _commonFuncDI.ReadeAttr(xnProductEdit, "ShowSecondUnit");
            ShowWholeSellPriceC = ReadeAttr(xnProductEdit, "ShowWholeSellPriceC", true);
            ShowWholeSellPriceB = ReadeAttr(xnProductEdit, "ShowWholeSellPriceB", true);
            ShowDiscount = ReadeAttr(xnProductEdit, "ShowDiscount", true);
            ShowCompanyName = ReadeAttr(xnProductEdit, "ShowCompanyName", true);
            ShowPacking = ReadeAttr(xnProductEdit, "ShowPacking", true);
            ShowFristUnit = ReadeAttr(xnProductEdit, "ShowFristUnit", true);
            ShowTaxInSellPrice = _commonFuncDI.ReadeAttr(xnProductEdit, "SelectIsTaxIncludedInSellPrice");
            ShowBatchNumber = ReadeAttr(xnProductEdit, "ShowBatchNumber", true);
            ShowOpeningStock = ReadeAttr(xnProductEdit, "ShowOpeningStock", true);
            ShowQuantity = ReadeAttr(xnProductEdit, "ShowQuantity", true);
            ShowExpiryDate = ReadeAttr(xnProductEdit, "ShowExpiryDate", true);
            ShowMFGDate = ReadeAttr(xnProductEdit, "ShowMFGDate");
            ShowAlias = ReadeAttr(xnProductEdit, "ShowAlias");
            ShowHsnCode = ReadeAttr(xnProductEdit, "ShowHsnCode", true);
            ShowCommission = ReadeAttr(xnProductEdit, "ShowCommission");
            AllowDuplicate = ReadeAttr(xnProductEdit, "AllowDuplicate", "value");
            ShowProductType = ReadeAttr(xnProductEdit, "ShowProductType", true);
            ShowAdCess = ReadeAttr(xnProductEdit, "ShowAdCess");
            ShowImage = ReadeAttr(xnProductEdit, "ShowImage");
            ShowSizeName = ReadeAttr(xnProductEdit, "ShowSizeName");
            ShowBrandName = ReadeAttr(xnProductEdit, "ShowBrand");
            ShowWeight = ReadeAttr(xnProductEdit, "ShowWeight");
            ShowProductCategory = ReadeAttr(xnProductEdit, "ShowProductCategory");
            ShowProductSubcategory = ReadeAttr(xnProductEdit, "ShowProductSubcategory");
            ShowProductCode = ReadeAttr(xnProductEdit, "ShowProductCode");
            ShowWholeSellPriceB = ReadeAttr(xnProductEdit, "ShowWholeSellPriceB", true);
            ShowWholeSellPriceC = ReadeAttr(xnProductEdit, "ShowWholeSellPriceC", true);
            DefaultHSNCode = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "ShowHsnCode", "value");
            SelectGSTTaxSlab = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "DefaultTaxSlab", "value", GSTTaxSlabEnum.Tax0.ToString());
            ShowGSTTaxSlabField = ReadeAttr(xnProductEdit, "ShowGSTTaxSlabField", true);
            ShowCostPrice = ReadeAttr(xnProductEdit, "ShowCostPrice", true);
            ShowMRP = ReadeAttr(xnProductEdit, "ShowMRP", true);
            DefaultHSNCode = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "ShowHsnCode", "value");
            SelectedAllPriceAreSame = ReadeAttr(xnProductEdit, "AreAllPriceSame");
            DefaultUnit = _commonFuncDI.ReadeAttrAsStr(xnProductEdit, "DefaultUnit", "value", "PCS");
            ShowAveragePurchasePrice = ReadeAttr(xnProductEdit, "ShowAveragePrice");
        }

        /// <summary>
        /// Written by SetVisibility with an explicit "visibility" attribute name through the DI
        /// helper.
        /// </summary>
        public bool ShowGSTTaxSlabField {
            get { return _showGSTTaxSlabField; }
            set { SetProperty(ref _showGSTTaxSlabField, value); }
        }

        #endregion


        #region Private functions
        /// <summary>
        /// Reads one flag from the visibility attribute of a child element of ProductEdit. A null
        /// ProductEdit or a missing child returns defaultValue, but a child without the attribute
        /// returns false. Example: with defaultValue true, a missing ShowDiscount gives true,
        /// `&lt;ShowDiscount/&gt;` gives false, and `&lt;ShowDiscount visibility="True"/&gt;` gives
        /// true.
        /// </summary>
        private bool ReadeAttr(XmlNode xnProductEdit, string name, bool defaultValue = false)
        {
            XmlNode block = xnProductEdit?.SelectSingleNode(name);

            if (block == null)
            {
                return defaultValue;
            }
            bool visibility = false;
            // An absent attribute yields false here, not defaultValue.
            if (block.Attributes["visibility"] != null)
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case; any other text
                // throws FormatException, which leaves the reader and ends up in the constructor's
                // catch.
                visibility = Convert.ToBoolean(block.Attributes["visibility"].Value);
            }
            return visibility;
        }
        /// <summary>
        /// Same lookup as above but for a caller-chosen attribute. Calls passing a string third
        /// argument, such as AllowDuplicate with "value", resolve to this overload.
        /// </summary>
        private bool ReadeAttr(XmlNode xnProductEdit, string name, string attribName, bool defaultValue = false)
        {
            XmlNode block = xnProductEdit?.SelectSingleNode(name);

            if (block == null)
            {
                return defaultValue;
            }
            bool visibility = false;
            if (block.Attributes[attribName] != null)
            {
                visibility = Convert.ToBoolean(block.Attributes[attribName].Value);
            }
            return visibility;
        }

        /// <summary>
        /// Persists every setting into the ProductEdit node and overwrites the file. Values come
        /// from the backing fields, not from re-reading the file, so whatever the dialog shows at
        /// save time is what gets stored.
        /// </summary>
        private void SetVisibility()
        {
            string file = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);

            XmlDocument xmlDoc = null;
            xmlDoc = new XmlDocument();
            // A missing file starts from an empty Document root so the ProductEdit node has a
            // parent. An existing file is loaded as-is, and its other content is written back
            // unchanged.
            if (!File.Exists(file))
            {
                xmlDoc.LoadXml("<Document></Document>");
            }
            else {
                xmlDoc.Load(file);
            }
            XmlNode xnProductEdit = xmlDoc.SelectSingleNode("//ProductEdit");
            // The node is created under the document element when absent, giving a later read the
            // same "//ProductEdit" path.
            if (xnProductEdit == null)
            {
                xnProductEdit = xmlDoc.CreateElement("ProductEdit");
                xmlDoc.DocumentElement.AppendChild(xnProductEdit);
            }

            // Sale tax visibility is stored as ShowWithOrWithoutTax, the name all three readers
            // look up for ShowSaleWithOrWithoutTax.
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowWithOrWithoutTax", _showSaleWithOrWithoutTax.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowPurchaseWithOrWithoutTax", _showPurchaseWithOrWithoutTax.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowWholeSellPriceC", _showWholeSellPriceC.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowWholeSellPriceB", _showWholeSellPriceB.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowSecondUnit", _showSecondUnit.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowFristUnit", _showFristUnit.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowDiscount", _showDiscount.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowCompanyName", _showCompanyName.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowPacking", _showPacking.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowBatchNumber", _showBatchNumber.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowOpeningStock", _showOpeningStock.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowQuantity", _showQuantity.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowProductType", _showProductType.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowExpiryDate", _showExpiryDate.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowMFGDate", _showMFGDate.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowHsnCode", _showHsnCode.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowCommission", _showCommission.ToString());
            // Written to the value attribute, matching the overload the readers use for
            // AllowDuplicate.
            SetAttributeValue(xmlDoc, xnProductEdit, "AllowDuplicate", "value", _allowDuplicate.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowAdCess", _showAdCess.ToString());
            // The tax-in-sell-price flag goes into the visibility attribute of the
            // SelectIsTaxIncludedInSellPrice element.
            SetAttributeValue(xmlDoc, xnProductEdit, "SelectIsTaxIncludedInSellPrice", _showTaxInSellPrice.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowImage", _showImage.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowSizeName", _showSizeName.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowBrand", _showBrandName.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowWeight", _showWeight.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowProductCategory", _showProductCategory.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowProductSubcategory", _showProductSubcategory.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowProductCode", _showProductCode.ToString());
            SetAttributeValue(xmlDoc, xnProductEdit, "ShowProductCode", _showProductCode.ToString());
            // Adds the default HSN code as the value attribute on the same ShowHsnCode element
            // that received the visibility attribute above.
            _commonFuncDI.SetAttributeValue(xmlDoc, xnProductEdit, "ShowHsnCode", _defaultHSNCode, "value");
            _commonFuncDI.SetAttributeValue(xmlDoc, xnProductEdit, "DefaultTaxSlab", _selectGSTTaxSlab, "value");
            _commonFuncDI.SetAttributeValue(xmlDoc, xnProductEdit, "ShowCostPrice", _showCostPrice.ToString());
            _commonFuncDI.SetAttributeValue(xmlDoc, xnProductEdit, "ShowMRP", _showMRP.ToString());
            _commonFuncDI.SetAttributeValue(xmlDoc, xnProductEdit, "AreAllPriceSame", _selectedAllPriceAreSame.ToString());
            // Skipped when null, so an unset unit leaves the stored one untouched.
            if (_defaultUnit != null) {
                _commonFuncDI.SetAttributeValue(xmlDoc, xnProductEdit, "DefaultUnit", _defaultUnit.ToString(), "value");
            }
            _commonFuncDI.SetAttributeValue(xmlDoc, xnProductEdit, "ShowGSTTaxSlabField", _showGSTTaxSlabField.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xmlDoc, xnProductEdit, "ShowAveragePrice", _showAveragePurchasePrice.ToString());
            _commonFuncDI.SetAttributeValue(xmlDoc, xnProductEdit, "ShowAlias", _showAlias.ToString());

            // Save replaces the whole file; the file's exceptions (such as access or path errors)
            // are not caught here.
            xmlDoc.Save(file);
        }

        /// <summary>
        /// Finds or creates the named child element and sets its visibility attribute. The element
        /// is created through the owning document because XmlNode.AppendChild requires nodes from
        /// the same document, and SetAttribute replaces an existing value.
        /// </summary>
        private void SetAttributeValue(XmlDocument xdDoc, XmlNode xnProductEdit, string nodeName, string attributeValue) {
            XmlNode block = xnProductEdit.SelectSingleNode(nodeName);
            if (block == null) {
                block = xdDoc.CreateElement(nodeName);
                xnProductEdit.AppendChild(block);
            }
            ((XmlElement)block).SetAttribute("visibility", attributeValue);
        }

        /// <summary>
        /// Like the overload above, but writes the attribute named by attribName, as used for
        /// AllowDuplicate.
        /// </summary>
        private void SetAttributeValue(XmlDocument xdDoc, XmlNode xnProductEdit, string nodeName, string attribName, string attributeValue)
        {
            XmlNode block = xnProductEdit.SelectSingleNode(nodeName);
            if (block == null)
            {
                block = xdDoc.CreateElement(nodeName);
                xnProductEdit.AppendChild(block);
            }
            ((XmlElement)block).SetAttribute(attribName, attributeValue);
        }

        /// <summary>
        /// Saving writes only the settings file; the edited item is not persisted here.
        /// </summary>
        protected override bool Save(object parameter)
        {
            log.Debug("Save " + ItemName);
            // The dialog result is set only when the command parameter is the window itself.
            if (parameter is Window) {
                ((Window)parameter).DialogResult = true;
            }
            // The settings are written before closing, so the file is current once the window is
            // gone. An exception here leaves Save before Close runs.
            SetVisibility();
            Close(parameter);
            return true;
        }

        /// <summary>
        /// Bound to the default GST slab selector; readers fill it from DefaultTaxSlab, using the
        /// Tax0 name as the fallback.
        /// </summary>
        public string SelectGSTTaxSlab {
            get { return _selectGSTTaxSlab; }
            set { SetProperty(ref _selectGSTTaxSlab, value); }
        }

        /// <summary>
        /// Null until the constructor's final step assigns the GSTTaxSlabEnum values; it stays null
        /// if an earlier step threw.
        /// </summary>
        public List<string>? GSTTaxSlabList {
            get { return _GSTTaxSlabList; }
            set { SetProperty(ref _GSTTaxSlabList, value); }
        }
        /// <summary>
        /// Routes both the close command and Save through the same path.
        /// </summary>
        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        /// <summary>
        /// Restores the setting button and ends the dialog. A Window parameter is closed directly;
        /// a null parameter sets CloseWindowFlag instead. Any other non-null value closes nothing
        /// yet still returns true.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            // Undoes the Collapsed state set in the constructor.
            SettingVisibility = Visibility.Visible;
            if (parameter != null)
            {
                if (parameter is Window window)
                    window.Close();
            }
            else
            {
                // With no window reference available, closing is signalled through this base flag.
                CloseWindowFlag = true;
            }
            return true;
        }

        /// <summary>
        /// The parameter must be a Window or null; any other object throws InvalidCastException at
        /// the cast. ShowDialog blocks until that window closes.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            if (parameter != null)
            {
                Window window = (Window)parameter;
                // Raised to top-most before showing, so the modal window appears above the current
                // one.
                CommonAldavel.TopMostWindow(window);
                window.ShowDialog();
            }
            return true;
        }
        #endregion
    }
}
