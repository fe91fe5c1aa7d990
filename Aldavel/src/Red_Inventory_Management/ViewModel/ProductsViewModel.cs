/*
 * Backs the product list screen of an inventory app. It pages and searches products through
 * IManageProducts, opens edit windows for new or existing products, deletes with a confirmation
 * prompt, and moves the whole product list to and from an .xlsx sheet. A search stores its text in
 * _searchText and assigns a fresh SortData to Filter; GetTotalCount, GetRecordsBy and the export
 * read the same text through GetSortData. Rows saved by the import go through
 * EditProductMedicalViewModel.DoSave, the same view model the edit windows use, and a save from
 * either window calls EPVM_OnSave to refresh and reselect. The export writes thirteen columns with
 * the action MODIFY, and the import reads the same columns back by position, so an exported sheet
 * can be edited and imported again. A small second view model serves an HTML help page for
 * transactions.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using Dapper;
using DataLayer;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Views;
using WpfInputKeys = System.Windows.Input;
using Aldavel.ViewModel;
using WriteExcel;
using ExcelReader;
using System.IO;
using System.Data;
using EntityLayer;
using EntityLayer.ListEntity;
using Microsoft.Win32;
using System.Numerics;
using System.Xml;
using System.Text;
using System.Windows;
using System.ComponentModel;
using EntityLayer.TableEntity;

using Aldavel.Model;
using Aldavel.Service;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// Exposes the product table through TableModel and the paging interfaces: GetTotalCount and
    /// GetRecordsBy serve paged reads, and Filter holds the current name sort and search text.
    /// </summary>
    public class ProductsViewModel:TableModel<ProductListEntity>, IPageControlContract, IPageViewModel
    {
        /// <summary>
        /// Backing field for ShowImage. ReadVisibility sets it from the ProductEdit settings node,
        /// and the edit windows read it to decide whether to open maximized outside medical stores.
        /// </summary>
        public bool _showImage = false;
        /// <summary>
        /// Settings helper injected by the DI constructor. ReadVisibility and the import defaults
        /// read the store's setting file through it.
        /// </summary>
        public ICommonFuncDI _commonFuncDI;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Starts as an ascending sort by Name with no search text. GetSortData replaces it on each
        /// refresh or search.
        /// </summary>
        private object filter = new SortData("Name", ListSortDirection.Ascending);
        ICommonFuncDI commonFuncDI = new CommonFuncDI();
        /// <summary>
        /// Backing value for ShowColumnForMedicalOnly. Init sets it to 30 or 0 and each page load
        /// sets it to 180 or 0; it is non-zero only for a medical store.
        /// </summary>
        private int _showColumnForMedicalOnly = 0;
        private System.Windows.Input.ICommand _goTo2;
        private System.Windows.Input.ICommand _goTo3;
        private IManageProducts _manageProducts;
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private IManageBatchNumbers _manageBatchNumbers;
        private IManageProductCategory _manageProductCategory;
        /// <summary>
        /// Used with ActivatorUtilities to build the edit, inventory-detail and save view models
        /// with their other dependencies resolved from the container.
        /// </summary>
        private IServiceProvider _serviceProvider;
        /// <summary>
        /// The cell separator of the export, the one CreateFormattedExcel splits on; import swaps
        /// the marker back to a comma in names, categories and codes.
        /// </summary>
        private const string COMMA = "[~COMMA~]";

        /// <summary>
        /// RefreshList and FilterItems replace this with a new SortData each time rather than
        /// changing the existing one.
        /// </summary>
        public object Filter
        {
            get
            {
                return filter;
            }
            set
            {
                SetProperty(ref filter, value);
            }
        }
        public bool ShowImage
        {
            get { return _showImage; }
            set
            {
                SetProperty(ref _showImage, value);
            }
        }
         
      /// <summary>
      /// Points back at this instance. Both constructors and RefreshList set it, so anything
      /// reading Service gets this view model.
      /// </summary>
      public ProductsViewModel Service
        {
            get;
            set;
          
        }
        /// <summary>
        /// When a command parameter is given, it is the ProductListEntity to act on. Init creates
        /// both commands.
        /// </summary>
        public WpfInputKeys.ICommand ProductEditCommand { get; set; }
        public WpfInputKeys.ICommand ProductDeleteCommand { get; set; }

        /// <summary>
        /// No services are passed to this constructor, so _commonFuncDI and the managers are not
        /// assigned here. Any failure during setup is logged rather than thrown.
        /// </summary>
        public ProductsViewModel()
        {
            try
            {
                Service = this;
                Init("1");
                ShowImportButton = true;
                ExportButtonText = "Export Products";
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-GetTotalCount", ex);
            }
        }

        /// <summary>
        /// GetRecordsBy uses this to find a product by its code when a search matches no product
        /// name.
        /// </summary>
        private IManageProductCodes _manageProductCodes;

        /// <summary>
        /// Setup shared by both constructors: page metadata, the two row commands, the
        /// medical-store column value and ShowImage from settings.
        /// </summary>
        private void Init(string pageIndex)
        {
            PageId = pageIndex;
            Title = "View 1";
            ItemName = "Product";
            TableName = "Products";
            ProductEditCommand = new RelayCommand(EditItem);
            ProductDeleteCommand = new RelayCommand(DeleteItem);
             
            // StoreType holds the description text of a StoreTypes value, so the comparison is
            // against GetEnumDescription rather than the enum itself.
            if(Common.CommonInfo.StoreType == Common.CommonInfo.StoreTypes.Medical_Store.GetEnumDescription()) 
            ShowColumnForMedicalOnly = 30;
            else ShowColumnForMedicalOnly = 0;
            // Reads the settings through _commonFuncDI, which the DI constructor assigns before
            // calling Init.
            ReadVisibility();
        }

        /// <summary>
        /// Sets ShowImage from the ShowImage attribute of the first ProductEdit element in the
        /// store's settings file. When the file does not exist, ShowImage keeps its current value,
        /// which is false at start.
        /// </summary>
        private void ReadVisibility()
        {
            //https://stackoverflow.com/questions/937861/xmldocument-load-failed
            string path = Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType);
            if(!File.Exists(path)) {
                return;
            }
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(path);

            var node = xmlDocument.SelectSingleNode("//ProductEdit");
            ShowImage = _commonFuncDI.ReadeAttr(node, "ShowImage", false);
                                                    
        }

        public int ShowColumnForMedicalOnly
        {
            get { return _showColumnForMedicalOnly; }
            set
            {
                SetProperty(ref _showColumnForMedicalOnly, value);
            }
        }

        public event EventHandler<EventArgs<string>> ViewChanged;

        public string PageId { get; set; }

        public string Title { get; set; }


        /// <summary>
        /// Constructor used through DI. _commonFuncDI is assigned before Init because
        /// ReadVisibility reads the settings file through it.
        /// </summary>
        public ProductsViewModel(IServiceProvider serviceProvider,ICommonFuncDI commonFuncDI, IManagePartners managePartner,
            IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions,
            IManageLogin manageLogin, IManageBatchNumbers manageBatchNumbers,
            IManageProductCategory manageProductCategory,
            IManageProductCodes manageProductCodes,
            string pageIndex = "1")
            : base(false, "Product")
        {
            Service = this;
            _commonFuncDI = commonFuncDI;
            Init(pageIndex);
            _managePartner = managePartner;
            _manageCompanyInformation = manageCompanyInformation;
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            _manageLogin = manageLogin;
            _manageBatchNumbers = manageBatchNumbers;
            ShowImportButton = true;
            _manageProductCategory = manageProductCategory;
            _serviceProvider = serviceProvider;
            _manageProductCodes = manageProductCodes;
        }


        /// <summary>
        /// Deletes one product after a Yes/No prompt. A non-null parameter becomes SelectedItem
        /// first; a null parameter falls back to the product already selected. When DeleteProduct
        /// returns false, the product is reported as used in transactions. The list is refreshed
        /// only after a successful delete.
        /// </summary>
        protected override void DeleteItem(object parameter)
        {
            try
            {
                if(parameter!=null)
                {
                    SelectedItem = (ProductListEntity)parameter;
                }
                string Name = SelectedItem.Name;
                var result = System.Windows.MessageBox.Show("Do You Want to Delete " + Name + "?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    log.Debug("Delete " + ItemName + " button");
                    bool isDeleted = _manageProducts.DeleteProduct(SelectedItem); ;
                    if(isDeleted)
                    {
                        // RefreshList ignores its argument and rebuilds Filter from the current
                        // search text.
                        RefreshList(parameter);
                        Red_Inventory_Management.Notifications.NotificationProvider.Info(Common.CommonInfo.Caption, string.Format("Product name:{0}", Name));

                    }
                    else 
                        Red_Inventory_Management.Notifications.NotificationProvider.Error(Common.CommonInfo.Caption, string.Format("This product is set to one or more transactions." ));


                }
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-DeleteItem", ex);
            }
        }

        /// <summary>
        /// Opens a non-modal edit window on a copy of the selected product. The listed row is only
        /// replaced when the save handler refreshes the list.
        /// </summary>
        protected override void EditItem(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (ProductListEntity)parameter;
                }
                log.Debug("Edit " + ItemName + " button");

                ProductListEntity ent = new ProductListEntity();
                // The window edits this copy, not SelectedItem itself.
                EntityCloner.CloneProperties(SelectedItem, ent);
                EditItemWindow entView;
                Model.EditItemModel<ProductListEntity> entViewModel;
                // Both branches build the same EditProductMedicalViewModel with false as the
                // second argument, where NewItem passes true. They differ only in window state:
                // medical stores always open Normal, and other stores open Maximized when
                // ShowImage is on.
                if (Common.CommonInfo.StoreType == Common.CommonInfo.StoreTypes.Medical_Store.GetEnumDescription())
                {
                    entViewModel = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, ent, false, ItemName);
                    entViewModel.WindowState = System.Windows.WindowState.Normal;

                    entView = new EditItemWindow() { DataContext = entViewModel };

                }
                else
                {
                    entViewModel = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, ent, false, ItemName);
                    entViewModel.WindowState = _showImage ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal;

                    entView = new EditItemWindow() { DataContext = entViewModel };
                }

                // The handler is attached before Show, so a save made in the window reaches
                // EPVM_OnSave.
                entViewModel.OnSave += EPVM_OnSave;
                Aldavel.ViewModel.CommonAldavel.TopMostWindow(entView); 
                entView.Show();
                bool? result = entViewModel.SaveEdit;
             

            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-EditItem", ex);
            }
        }

        /// <summary>
        /// Runs when an edit window saves. It notifies, rebuilds Filter, then selects the row in
        /// the current List whose Id equals the saved item's Id. If several rows match, the last
        /// one stays selected; if none match, SelectedItem is left as it was.
        /// </summary>
        private void EPVM_OnSave(ProductListEntity Item)
        {
            Red_Inventory_Management.Notifications.NotificationProvider.Info("Product saved", string.Format("Product name:{0}", Item.Name));
            RefreshList("");
            if (List != null)
            {
                foreach (ProductListEntity pList in List)
                {
                    if (Item.Id == pList.Id)
                    {
                        SelectedItem = pList;
                    }
                }
            }
        }

        /// <summary>
        /// Public entry point to the protected NewItem.
        /// </summary>
        public void NewProduct(object param) => this.NewItem(param);
        /// <summary>
        /// Opens a non-modal window for a blank product whose tax slab starts as NoTax, with the
        /// minimize button hidden. It passes true as the second argument. As in EditItem, only
        /// non-medical stores with ShowImage on open maximized.
        /// </summary>
        protected override void NewItem(object parameter)
        {
            try
            {
                log.Debug("New " + ItemName + " button");

                EditItemWindow entView;
                Model.EditItemModel<ProductListEntity>? entViewModel;

                ProductListEntity ent = new ProductListEntity();
                ent.GSTTaxSlab = GSTTaxSlabEnum.NoTax;
                if (Common.CommonInfo.StoreType==Common.CommonInfo.StoreTypes.Medical_Store.GetEnumDescription())
                {
                    entViewModel = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, ent, true, ItemName);
                    entViewModel.WindowState = System.Windows.WindowState.Normal;
                    entViewModel.HasMinimizeButton = false;
                    entView = new EditItemWindow() { DataContext = entViewModel };                

                }
                else
                {
                    ent.GSTTaxSlab = GSTTaxSlabEnum.NoTax;
                    entViewModel = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, ent, true, ItemName);
                    entViewModel.WindowState = _showImage ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal;
                    entViewModel.HasMinimizeButton = false;
                    entView = new EditItemWindow() { DataContext = entViewModel };                 
                }
                entViewModel.OnSave+= EPVM_OnSave;
                Aldavel.ViewModel.CommonAldavel.TopMostWindow(entView);
           
                entView.Show();
                bool? result = entViewModel.SaveEdit;
 

            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-NewItem", ex);
            }
        }

        /// <summary>
        /// Loads no data itself. It sets Service and assigns a fresh SortData to Filter, keeping
        /// the current search text; the argument is unused.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                log.Debug("Refresh " + ItemName + " list");
                Service = this;
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-RefreshList", ex);
            }
        }

        /// <summary>
        /// Stores the search text, where null clears it, and reassigns Filter. GetTotalCount,
        /// GetRecordsBy and ExportProducts all read the same text through GetSortData.
        /// </summary>
        protected override void FilterItems(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    _searchText = parameter.ToString();
                }
                else
                {
                    _searchText = null;
                }
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-FilterItem", ex);
            }
        }
        /// <summary>
        /// Current search text, shared by FilterItems, GetSortData and every caller that builds a
        /// SortData from it. It is null until the first search or refresh.
        /// </summary>
        string _searchText;
        /// <summary>
        /// Turns a null search into an empty string and always sorts by Name ascending. For
        /// example, after FilterItems(null) it returns Name, Ascending and "".
        /// </summary>
        private SortData GetSortData()
        {
            _searchText = _searchText == null ? "" : _searchText;
            SortData sortData = new SortData("Name", ListSortDirection.Ascending, _searchText);
            return sortData;
        }

        /// <summary>
        /// Counts products matching the current search. The await on Task.Delay(100) makes the call
        /// yield before the synchronous count query runs. Any exception is logged and reported as
        /// 0.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                await Task.Delay(100);
                SortData sortData = GetSortData();    
                int count = 0;
                count = _manageProducts.GetTotalProductsCount(sortData);
                return count;
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// Loads numberOfRecords products starting at startingIndex into List, using the given sort
        /// object. When that page comes back empty, the search text is tried as a product code: the
        /// ProductId of the first matching code is loaded, so searching a code shows that one
        /// product.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                List = _manageProducts.ListProducts(startingIndex, numberOfRecords, sortData);
                if(List.Count==0)
                {
                    // sortData must be a SortData here. Any other type makes the cast throw, and
                    // the catch returns an empty list.
                    var item = (SortData)sortData;
                    ProductCodeEntity code = _manageProductCodes.ListProductCodes(item.SearchText).FirstOrDefault();
                    if (code is not null)
                    {
                        List = _manageProducts.GetProductById(code.ProductId);
                    }
                }

                // Recomputed on every page load, so a change of store type takes effect on the
                // next load.
                if (Common.CommonInfo.StoreType == Common.CommonInfo.StoreTypes.Medical_Store.GetEnumDescription())
                    ShowColumnForMedicalOnly = 180;
                else ShowColumnForMedicalOnly = 0;

                return new List<object>();
            }
            catch (Exception ex)
            {
                // An exception whose message mentions get_LazyLoader first shows a prompt to
                // restart the application, then is logged like any other.
                if (ex.Message.Contains("get_LazyLoader"))
                {
                    System.Windows.MessageBox.Show("Please restart application.", "");
                }
                log.Error("ProductsViewModel-GetRecordsBy", ex);
                return new List<object>();
            }
        }

        /// <summary>
        /// Copies the bundled ImportProductsTemplate.xlsx from the application folder into the
        /// report folder. It creates the folder if needed and overwrites an earlier copy. Any
        /// failure, including a missing template, is reported with the close-the-file message.
        /// </summary>
        protected override void DownloadSample(object parameter)
        {
            string destFile = null;
            try
            {
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "Templates//ImportExcelTemplates////ImportProductsTemplate.xlsx";
                destFile = Path.Combine(Common.CommonInfo.ReportFolderPath, Path.GetFileName(filePath));
                if (!Directory.Exists(Common.CommonInfo.ReportFolderPath))
                {
                    Directory.CreateDirectory(Common.CommonInfo.ReportFolderPath);
                }
                System.IO.File.Copy(filePath, destFile, true);
                Notifications.NotificationProvider.Info(Common.CommonInfo.Caption, "Import Template downloaded at " + destFile);
            }
            catch (Exception es)
            {
                Notifications.NotificationProvider.Error(Common.CommonInfo.Caption, "Please close the this excel file -->" + destFile);
            }
        }

        /// <summary>
        /// Writes every product matching the current search to ExportProductList.xlsx in the report
        /// folder. Each product becomes one row of thirteen cells joined by COMMA and ended by
        /// "\r". The cells follow the order of the columns list and the indexes Import reads.
        /// </summary>
        protected override void ExportProducts(object parameter)
        {
            

            string destFile = null;                   
            try {
                UiServices.SetBusyState();
                SortData sortData = GetSortData();
                // Starting at 0 with int.MaxValue as the count fetches all matching products in
                // one call.
                var listProduct = _manageProducts.ListProducts(0, int.MaxValue, sortData: sortData);
                StringBuilder csv = new StringBuilder();
                foreach (var productList in listProduct)
                {
                    string? productId = productList.Id;                      
                    string productName = productList.Name;
                    string? productCategory = productList.Category;
                    string? productHSNCode = productList.HSNCode;

                    // A new InventoryDetailsViewModel is built for each product to supply that
                    // product's closing stock.
                    InventoryDetailsViewModel inventoryDetailsViewModel = ActivatorUtilities.CreateInstance<InventoryDetailsViewModel>(_serviceProvider,productId, productName, GroupByEnum.Name);
                    csv.Append(productName);
                    csv.Append(COMMA);
                    csv.Append(productCategory);
                    csv.Append(COMMA);
                    csv.Append(productHSNCode);
                    csv.Append(COMMA);
                    // Math.Round on decimals to two digits uses banker's rounding: 12.345 becomes
                    // 12.34, while 12.355 becomes 12.36.
                    csv.Append(Math.Round(productList.CostPrice, 2));
                    csv.Append(COMMA);
                    csv.Append(Math.Round(productList.SellPriceA, 2));
                    csv.Append(COMMA);
                    csv.Append(Math.Round(productList.Discount, 2));
                    csv.Append(COMMA);
                    // A null opening stock is written as 0.
                    csv.Append(Math.Round(productList.OpeningStock.GetValueOrDefault(), 2));
                    csv.Append(COMMA);
                    csv.Append(productList.Unit);
                    csv.Append(COMMA);
                    // The enum is written by its member name, which GetTaxSlab can parse back on
                    // import.
                    csv.Append(productList.GSTTaxSlab);
                    csv.Append(COMMA);
                    csv.Append(productList.Code);
                    csv.Append(COMMA);
                    csv.Append(productList.Id);
                    csv.Append(COMMA);
                    csv.Append(inventoryDetailsViewModel.GetClosingStock());
                    csv.Append(COMMA);
                    // Every exported row carries the action MODIFY, so importing the sheet again
                    // updates products by the Id column instead of adding copies.
                    csv.Append("MODIFY");
                    csv.Append("\r");
                }

                string filePath = AppDomain.CurrentDomain.BaseDirectory + "Templates//ImportExcelTemplates////ImportProductsTemplate.xlsx";
                destFile = Path.Combine(Common.CommonInfo.ReportFolderPath, Path.GetFileName("ExportProductList.xlsx"));
                // Header names in the same order as the cells appended above. Import relies on
                // these positions, from index 0 (Name) to 12 (Action).
                List<string> columns = new List<string>()
                {
                    "Name",
                    "Category",
                    "HSNCode",
                    "Purchase Price",
                    "Sale Price",
                    "Discount",
                    "Opening Stock",
                    "Unit",
                    "Tax Rate",
                    "Code",
                    "Id",
                    "Closing Stock",
                    "Action"

                };
               
                var writeExcel = new WriteExcelUsingNPOI();
                if (!Directory.Exists(Common.CommonInfo.ReportFolderPath))
                {   
                    Directory.CreateDirectory(Common.CommonInfo.ReportFolderPath);
                }
                writeExcel.CreateFormattedExcel(destFile, columns, csv);
               
                Notifications.NotificationProvider.Info(Common.CommonInfo.Caption, "Products Exported at : " + destFile);
            }
            
            catch (Exception ex)
            {
                // Any failure during export, not only a locked file, ends here with the
                // close-the-file message.
                Notifications.NotificationProvider.Error(Common.CommonInfo.Caption, "Please close the this excel file -->" + destFile);
            }


        }

        /// <summary>
        /// Reads an .xlsx file chosen by the user and applies each row's Action: DELETE, NOCHANGE,
        /// ADD or blank, and MODIFY, compared case-insensitively. Cells are read by position in the
        /// export layout. A row that throws is logged and skipped while the other rows carry on.
        /// Counts of added, deleted and modified products are reported afterwards, and the list is
        /// refreshed.
        /// </summary>
        protected override void Import(object parameter)
        {
            List<string> erroredActions = null;

            OpenFileDialog open = new OpenFileDialog();

            try
            {
                bool? result = open.ShowDialog();
                string extension = System.IO.Path.GetExtension(open.FileName);
                if(extension!= ".xlsx")
                {
                    Notifications.NotificationProvider.Error(Common.CommonInfo.Caption, "Only .xlsx file allowed.");

                    return;
                }
                erroredActions = new List<string>();
                if (result == true)
                {
                    UiServices.SetBusyState();
                    // total counts every row read, including skipped ones. Only the other three
                    // counters are reported.
                    int total = 0;
                    int added = 0;
                    int deleted = 0;
                    int modified = 0;

                    // Answering Yes takes each row's opening stock from the Closing Stock column,
                    // so a sheet exported from one database seeds another with the current stock.
                    MessageBoxResult oldDBConvert = System.Windows.MessageBox.Show("Do you want to importing old database products into new Database?",
                        Common.CommonInfo.Caption, MessageBoxButton.YesNo);
                    bool isOldDBConvert = false;
                    if(oldDBConvert == MessageBoxResult.Yes)
                    {
                        isOldDBConvert = true;
                    }
                    System.Data.DataTable dt = ReadExcel.ReadExcelFiles(open.FileName);
                    if (dt != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            try
                            {
                                Console.Write($"{dr[1]}, {dr[2]}, {dr[3]} ");
                                Console.WriteLine();
                                var items = dr.ItemArray;
                                total++;
                                string productName = null;
                                string? category = null;
                                string? productId = null;
                                string? ProductCode = null;
                                // Name and Category turn the COMMA marker back into commas, as
                                // Code does further down. The other cells are used as read.
                                if (items[0] != DBNull.Value)
                                { productName = items[0].ToString().Replace(COMMA, ","); }
                                // A null category cell falls back to General, which is created
                                // below if no category has that name.
                                if (items[1] != DBNull.Value)
                                { category = items[1].ToString().Replace(COMMA, ","); }
                                else category = "General";

                                // Rows with no name, or whose name contains "Please", are skipped
                                // and not counted as changes.
                                if (string.IsNullOrEmpty(productName) || productName.Contains("Please"))
                                    continue;

                                string? hsnCode = null;
                                // A blank HSN code takes the value attribute of
                                // ProductEdit/ShowHsnCode from the settings file, with an empty
                                // string passed as the default.
                                if (items[2] != DBNull.Value && !string.IsNullOrEmpty(items[2].ToString()))
                                { hsnCode = items[2].ToString(); }
                                else hsnCode = _commonFuncDI.ReadAttribute<string>(_commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType), "//ProductEdit/ShowHsnCode", "value", "");


                                // Convert.ToDecimal throws on text that is not a number, and the
                                // row's catch then logs and skips the row. A blank cell leaves the
                                // value at 0.
                                decimal purchasePrice = 0;
                                if (items[3] != DBNull.Value && !string.IsNullOrEmpty(items[3].ToString()))
                                { purchasePrice = Convert.ToDecimal(items[3]); }
                               
                                decimal salePrice = 0;
                                if (items[4] != DBNull.Value && !string.IsNullOrEmpty(items[4].ToString()))
                                { salePrice = Convert.ToDecimal(items[4]); }

                                decimal discount = 0;
                                if (items[5] != DBNull.Value && !string.IsNullOrEmpty(items[5].ToString()))
                                { discount = Convert.ToDecimal(items[5]); }

                                decimal openingStock = 0;
                                if (items[6] != DBNull.Value && !string.IsNullOrEmpty(items[6].ToString()))
                                { openingStock = Convert.ToDecimal(items[6]); }
                                // A blank unit takes the DefaultUnit setting through
                                // GetDefaultUnit.
                                string unit = null;
                                if (items[7] != DBNull.Value && !string.IsNullOrEmpty(items[7].ToString()))
                                { unit = items[7].ToString(); }
                                else unit = GetDefaultUnit();

                                // A filled tax cell goes through GetTaxSlab, which falls back to
                                // Tax18 on unknown text. A blank cell uses the DefaultTaxSlab
                                // setting.
                                GSTTaxSlabEnum gstRate = GSTTaxSlabEnum.Tax18;
                                if (items[8] != DBNull.Value && !string.IsNullOrEmpty(items[8].ToString()))
                                { gstRate = GetTaxSlab( items[8].ToString()); }
                                else gstRate = GetDefaultGSTTaxSlab();

                                if (items[9] != DBNull.Value && !string.IsNullOrEmpty(items[9].ToString()))
                                { ProductCode = items[9].ToString().Replace(COMMA, ","); }
                                // The Id column is only used by MODIFY rows.
                                if (items[10] != DBNull.Value && !string.IsNullOrEmpty(items[10].ToString()))
                                { productId = items[10].ToString(); }
                                var stockString = string.Empty;
                                if (items[11] != DBNull.Value)
                                {stockString = items[11].ToString();}
                                var actionString = string.Empty;
                                if (items[12] != DBNull.Value)
                                {actionString = items[12].ToString();}

                                // TryParse yields 0 when the Closing Stock cell is not a number,
                                // so opening stock becomes 0 for that row.
                                if (isOldDBConvert)
                                {
                                    decimal.TryParse(stockString, out decimal stock);
                                    openingStock = stock;
                                }

                                // Looks the category up by name. When none is found, it creates
                                // one with a new GUID and uses that entity for this row.
                                ProductCategoryEntity? currentCategoryEntity = null;
                                if (!string.IsNullOrEmpty(category))
                                {
                                    currentCategoryEntity = _manageProductCategory.GetCategoryByName(category);
                                    //addcategory
                                    if (currentCategoryEntity == null)
                                    {
                                        var productCategoryEnt = new ProductCategoryEntity
                                        {
                                            Category = category,
                                            Id = Guid.NewGuid().ToString(),
                                        };
                                        _manageProducts.NewProductCategory(productCategoryEnt);
                                        currentCategoryEntity = productCategoryEnt;

                                    }
                                }

                                // DELETE removes the products whose stored values match this row;
                                // see DeleteProduct.
                                if (actionString != null && actionString.ToUpper() == "DELETE")
                                {
                                    if (DeleteProduct(productName, hsnCode, salePrice, purchasePrice, discount, openingStock,
                                       gstRate, unit, ProductCode, currentCategoryEntity.Id))
                                    { deleted++; }
                                }
                                else if (actionString != null && actionString.ToUpper() == "NOCHANGE")
                                {   
                                    // NOCHANGE rows are skipped and not counted.
                                    continue;                                   
                                }

                                else if (string.IsNullOrEmpty(actionString) || actionString.ToUpper() == "ADD")
                                {
                                    // A blank Action cell counts as ADD, so rows with no action
                                    // are added as new products.
                                    if (AddProduct(productName, hsnCode, salePrice, purchasePrice, discount, openingStock,
                                    gstRate, unit, ProductCode, currentCategoryEntity?.Id))
                                    { added++; }
                                }
                                else if (actionString.ToUpper() == "MODIFY")
                                {
                                    // MODIFY needs the Id column. When the Id matches no product,
                                    // ModifyProduct returns false and the row is not counted.
                                    if (ModifyProduct(productId, productName, hsnCode, salePrice, purchasePrice, discount, openingStock,
                                    gstRate, unit, ProductCode))
                                    { modified++; }
                                }
                                else
                                {
                                    // Each unknown action is collected once and shown after the
                                    // loop. The row itself is otherwise ignored.
                                    if (!erroredActions.Contains(actionString))
                                        erroredActions.Add(actionString);
                                }

                            }
                            catch (Exception ex)
                            {
                                log.Error(ex.Message + " Error in reading excel");
                            }
                        }
                        if (added > 0)
                        {
                            Notifications.NotificationProvider.Info(Common.CommonInfo.Caption, added + " Products imported successfully.");
                        }
                        if (deleted > 0)
                        {
                            Notifications.NotificationProvider.Info(Common.CommonInfo.Caption, deleted + " Products deleted successfully.");
                        }
                        if (modified > 0)
                        {
                            Notifications.NotificationProvider.Info(Common.CommonInfo.Caption, modified + " Products modified successfully.");
                        }

                        // "No change." is shown only when nothing was added, deleted or modified.
                        if (added == 0 && deleted == 0 && modified == 0)
                        {
                            Notifications.NotificationProvider.Info(Common.CommonInfo.Caption, "No change.");
                        }
                        if (erroredActions.Count > 0)
                        {
                            System.Windows.MessageBox.Show("Some invalid action defined in excel. " + string.Join(',', erroredActions.ToArray()), Common.CommonInfo.Caption);
                            System.Windows.MessageBox.Show("Valid action are. Add/Delete/NoChange/Blank", Common.CommonInfo.Caption);
                        }
                        // The list is refreshed only after a sheet was read. A cancelled dialog or
                        // a null read skips the refresh.
                        RefreshList("");

                    }
                    else
                    {
                        Console.WriteLine("There is No Data in Excel Files");
                    }
                }
            }
            catch (Exception ex)
            {
                // A file locked by another program surfaces as an exception whose message contains
                // this text. Other errors are only logged.
                if (ex.Message.Contains("The process cannot access the file"))
                {
                    Notifications.NotificationProvider.Error(Common.CommonInfo.Caption, "Please close the excel file.");
                }

                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Loads the stored product by id and overwrites its name, opening stock, prices, tax slab
        /// and, when given, its HSN code. Fields not listed keep their stored values. It saves
        /// through EditProductMedicalViewModel with false as the second argument, as EditItem does.
        /// Returns false when the id matches no product or when anything throws.
        /// </summary>
        private bool ModifyProduct(string id, string name, string hsnCode, decimal salePrice, decimal purchasePrice, decimal discount, decimal openingStock,
           GSTTaxSlabEnum gstTaxSlab, string unit, string code)
        {
            try
            {
                ProductListEntity item = new ProductListEntity();
                item.Id = id;
                item.Name = name;
                item.HSNCode = hsnCode;
                item.OpeningStock = openingStock;
                item.GSTTaxSlab = gstTaxSlab;
                item.SellPriceA = salePrice;
                item.CostPrice = purchasePrice;

                CommonFuncDI commonFuncDI = new CommonFuncDI();
                ProductListEntity productList = _manageProducts.GetProductById(id).FirstOrDefault();
                if (productList == null)
                { return false; }
                if (!string.IsNullOrEmpty(hsnCode))
                { productList.HSNCode = hsnCode; }
                productList.OpeningStock = openingStock;
                productList.CostPrice = purchasePrice;
                productList.SellPriceA = salePrice;
                productList.GSTTaxSlab = gstTaxSlab;
                productList.Name = name;
                EditProductMedicalViewModel vm = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, productList, false, ItemName);
                return vm.DoSave();
            }
            catch(Exception ex)
            {
                log.Error(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Reads the DefaultTaxSlab value, with Tax0 passed as the default, and parses it as an
        /// enum member name. Text that names no member throws, which in Import skips the row.
        /// </summary>
        private GSTTaxSlabEnum GetDefaultGSTTaxSlab()
        {
            string defaultTax = _commonFuncDI.ReadAttribute<string>(_commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType), "//ProductEdit/DefaultTaxSlab", "value", "Tax0");
            return (GSTTaxSlabEnum)Enum.Parse(typeof(GSTTaxSlabEnum),
                    defaultTax);
        }

        /// <summary>
        /// Returns the DefaultUnit value from the store's settings file, with PCS passed as the
        /// default.
        /// </summary>
        private string GetDefaultUnit()
        {
            
           return _commonFuncDI.ReadAttribute<string>(_commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType), "//ProductEdit/DefaultUnit", "value", "PCS");
        }

        /// <summary>
        /// Parses an enum member name case-sensitively. For any text Enum.Parse rejects, such as
        /// "GST 18", it returns Tax18.
        /// </summary>
        private static GSTTaxSlabEnum GetTaxSlab(string tax)
        {
            GSTTaxSlabEnum gstRate = GSTTaxSlabEnum.Tax18;
            try
            {
                gstRate = (GSTTaxSlabEnum)Enum.Parse(typeof(GSTTaxSlabEnum), tax);
                return gstRate;
            }
            catch (Exception)
            {
                return gstRate;
            }
        }

        /// <summary>
        /// Builds a new product from the row values and resolves the category name from categoryId
        /// when one is given. It stamps the product with the selected company and client, then
        /// saves it as new through EditProductMedicalViewModel. Returns the result of DoSave, or
        /// false after logging when anything throws.
        /// </summary>
        private bool AddProduct(string name, string hsnCode, decimal salePrice, decimal purchasePrice, decimal discount, decimal openingStock,
            GSTTaxSlabEnum gstTaxSlab, string unit, string code, string categoryId)
        {
            try
            {
                ProductCategoryEntity productCategoryEntity = null;
                if (categoryId != null)
                {
                    productCategoryEntity = _manageProductCategory.GetCategoryById(categoryId);
                }
                ProductListEntity item = new ProductListEntity()
                {
                    Name = name,
                    HSNCode = hsnCode,
                    Discount = discount,
                    OpeningStock = openingStock,
                    GSTTaxSlab = gstTaxSlab,
                    Unit = unit,
                    SellPriceA = salePrice,
                    CostPrice = purchasePrice,
                    Code = code,
                    Category = productCategoryEntity?.Category,
                    CategoryId = categoryId
                };

                CommonFuncDI commonFuncDI = new CommonFuncDI();
                item.CompanyId = Common.CommonInfo.SelectedCompanyId;
                item.ClientId = Common.CommonInfo.ClientId;
                EditProductMedicalViewModel vm = ActivatorUtilities.CreateInstance<EditProductMedicalViewModel>(_serviceProvider, item, true, ItemName);
                return vm.DoSave();
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Finds products whose stored name, HSN code, prices, discount, opening stock, code and
        /// category match the row, and deletes each one by its ProductId. The returned flag
        /// reflects only the last delete attempted and is false when nothing matched, so Import
        /// counts at most one deletion per row.
        /// </summary>
        private bool DeleteProduct(string name, string hsnCode, decimal salePrice, decimal purchasePrice, decimal discount, decimal openingStock,
           GSTTaxSlabEnum gstTaxSlab, string unit, string code, string categoryId)
        {
            try
            {
                bool deleted = false;
                CommonFuncDI commonFuncDI = new CommonFuncDI();
                List<ProductBatchNumberListEntity> productBatchNumberListItems = _manageProducts.
                    GetProductByNameAndSalePrice(name, hsnCode, salePrice, purchasePrice,
                    discount, openingStock, null, code, categoryId);
                if (productBatchNumberListItems != null && productBatchNumberListItems.Count > 0)
                {
                    foreach (ProductBatchNumberListEntity item in productBatchNumberListItems)
                    {
                        List<ProductListEntity> productLists = _manageProducts.GetProductById(item.ProductId);

                        deleted = _manageProducts.DeleteProduct(productLists.FirstOrDefault());
                    }
                }
                return deleted;
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
                return false;
            }
        }
       
    }

    /// <summary>
    /// Serves the transactions help page as HTML text, with the header hidden by default.
    /// </summary>
    public class TransactionsHelpViewModel : BindableBase
    {
        public TransactionsHelpViewModel()
        {
            ShowHeader = false;
        }
        private bool _showHeader;
        public bool ShowHeader
        {
            get { return _showHeader; }
            set
            {
                SetProperty(ref _showHeader, value);
            }
        }

        private string _text;
        /// <summary>
        /// Reads TransactionHelp.html from the application folder on every get. A missing file
        /// makes the getter throw.
        /// </summary>
        public string Text
        {
            get
            {
                string txtFilePath = AppDomain.CurrentDomain.BaseDirectory + "Templates\\HelpFiles\\TransactionHelp.html";      
                _text = File.ReadAllText(txtFilePath);
               
                return _text;
            }
        }

    }
}
