/*
 * Lists stock rows for a paging grid and narrows them by category and subcategory text, search
 * text, group-by mode and sort column. Each filter setter calls RefreshList, or the search timer
 * calls FilterItems, and either one assigns a fresh SortData to Filter. GetTotalCount and
 * GetRecordsBy fulfil the paging contract. GetRecordsBy starts GetInventoryList in the background
 * and hands its rows back by assigning List. The fields _selectedCategory, _selectedSubcategory,
 * _searchText and _selGroupBy are shared by the setters, the fill helpers, the count query and the
 * list query. Report reloads every row and writes them to an Excel file.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using CommunityToolkit.Mvvm.Input;
using EntityLayer;
using GSTRAPI;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows.Input;
using WriteExcel;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.Utility;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Lists;

namespace Red_Inventory_Management.ViewModel
{
    /// <summary>
    /// The view model acts as its own page service, because the constructor sets Service to this
    /// instance.
    /// </summary>
    public class InventoryViewModel : ListModel<TransactionBodyListEntity>, IPageControlContract
	{
        #region Initialization
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private IManageTransactionSetting _manageTransactionSetting;
        private IManageBatchNumbers _manageBatchNumber;
        private IServiceProvider _serviceProvider;
        private IManageProductCategory _manageProductCategory;
        private IManageProductsSubCategories _manageProductsSubCategories;
        private IManageProductCodes _manageProductCodes;
        /// <summary>
        /// A null value sends GetInventoryList down the same path as "Name". The constructor sets
        /// it to "Id" only in single-user mode.
        /// </summary>
        private string _selGroupBy;
        /// <summary>
        /// The constructor stores every dependency and then sets up sorting, categories and
        /// group-by. Any exception is logged and swallowed, so a failure partway through leaves the
        /// remaining properties unset.
        /// </summary>
        public InventoryViewModel(IManageTransactions manageTransactions, ICommonFuncDI commonFuncDI, IManageCompanyInformation manageCompanyInformation,
            IManagePartners managePartners,IManageProducts manageProducts,IManageBatchNumbers manageBatchNumber,IFileConfig fileConfig, IFileConfigGst fileConfigGst,
            IManageLogin manageLogin,IManageTransactionSetting manageTransactionSetting,
            IServiceProvider serviceProvider, IManageProductCategory manageProductCategory,
            IManageProductsSubCategories manageProductsSubCategories,
            IManageProductCodes manageProductCodes)
        {
            try
            {
                _manageTransactions = manageTransactions;
                _commonFuncDI = commonFuncDI;
                _managePartner = managePartners;
                _manageProducts = manageProducts;
                _manageCompanyInformation = manageCompanyInformation;
                _manageProductsSubCategories = manageProductsSubCategories;
                _fileConfig = fileConfig;
                _fileConfigGst = fileConfigGst;
                _manageLogin = manageLogin;
                _manageTransactionSetting = manageTransactionSetting;
                _manageBatchNumber = manageBatchNumber;
                _serviceProvider = serviceProvider;
                _manageProductCategory = manageProductCategory;
                _manageProductCodes = manageProductCodes;
                TableName = "Inventory list";
                Service = this;
                // Medical stores can sort by expiry date as well as quantity, while other stores
                // get only the quantity column.
                if (Common.CommonInfo.StoreType == CommonFunc.GetEnumDescription(Common.CommonInfo.StoreTypes.Medical_Store))
                {
					SortList = new List<string> { "ExpiryDate", "Quantity" };
				}
                else 
                {
					SortList = new List<string> { "Quantity" };
				}
				// In both cases "Quantity" is picked: it is index 1 of the two-item list and index
				// 0 of the one-item list. This assignment also pushes a new Filter.
				if (SortList.Count > 1)
                {
                    SelectSortColumn = SortList[1];
                }
                else
                {
                    SelectSortColumn = SortList[0];
                }
                // Categories are loaded only when the database file exists. Otherwise Categories
                // stays null until CategoryText is set.
                if (System.IO.File.Exists(Path.Combine(Common.CommonInfo.SystemFilePath, Common.CommonInfo.GetDatabaseName() + ".db")))
                {
                    FillCategories("");
                }
                CategoryLabelText = "Category";
                SubCategoryLabelText = "Subcategory";
                GroupByClc = new List<string> { "Id", "Name" };
                // The setting is compared as the string "false". Any other value, including
                // "False", leaves group-by null.
                if (_fileConfig.IsMultiUser == "false")
                {
                    _selGroupBy = GroupByEnum.Id.ToString();
                }
            }
            catch (Exception ex)
            {
                log.Error("InventoryViewModel-InventoryViewModel", ex);
            }
        }
        /// <summary>
        /// Every set reloads the list, even when the value is unchanged.
        /// </summary>
        public string SelGroupBy
        {
            get { return _selGroupBy; }
            set
            {
                SetProperty(ref _selGroupBy, value, nameof(SelGroupBy));
                RefreshList("");
            }
        }
        /// <summary>
        /// This is a public backing field, so writing it directly skips both the subcategory refill
        /// and the refresh.
        /// </summary>
        public string _subcategoryText;
        private ObservableCollection<CustomList<string, string>> _subcategories;
        /// <summary>
        /// Typed text is used as the search filter for the subcategory dropdown before the grid is
        /// refreshed.
        /// </summary>
        public string SubcategoryText
        {
            get { return _subcategoryText; }
            set
            {
                SetProperty(ref _subcategoryText, value, nameof(SubcategoryText));
                FillSubCategoryList(_subcategoryText,false);
                RefreshList("");
            }
        }
        public ObservableCollection<CustomList<string, string>>? Subcategories
        {
            get
            {
                return _subcategories;
            }
            set
            {
                SetProperty(ref _subcategories, value, nameof(Subcategories));
            }
        }
        private CustomList<string, string>? _selectedSubcategory;
        public CustomList<string, string>? SelectedSubcategory
        {
            get { return _selectedSubcategory; }
            set
            {
                _selectedSubcategory = value; SetProperty(ref _selectedSubcategory, value, nameof(SelectedSubcategory));
                RefreshList("");
            }
        }
        /// <summary>
        /// The category must be known before subcategories can be listed. If none is selected, it
        /// is looked up by the typed category name, and the method returns with the list untouched
        /// when no category matches. The query is given paging arguments 0 and 10 and is sorted by
        /// name ascending.
        /// </summary>
        private void FillSubCategoryList(string searchText, bool isCompleteName)
        {
            if (_selectedCategory == null)
            {
                var catEntity = _manageProductCategory.GetCategoryByName(_categoryText);
                if (catEntity == null)
                {
                    return;
                }
                _selectedCategory = new CustomList<string, string>() { DisplayName = catEntity.Category, Value = catEntity.Id };
            }
            if (_selectedCategory == null)
            {
                return;
            }
            PagingControlProject.SortData? sortData = new PagingControlProject.SortData("Name", ListSortDirection.Ascending, searchText);
            if (Subcategories == null)
            {
                Subcategories = new ObservableCollection<CustomList<string, string>>();
            }
            // Clearing and refilling keeps the same collection instance that the view is bound to.
            Subcategories.Clear();
            foreach (ProductSubCategoryEntity custEntity in _manageProductsSubCategories.ListProductCategoriesByCategoryId(_selectedCategory.Value, 0, 10, sortData).Distinct())
            {
                // Rows whose display name is already present are skipped, so the first Id seen for
                // a name is the one kept.
                if (!Subcategories.Select(x => x.DisplayName).Contains(custEntity.Name))
                {
                    Subcategories.Add(new CustomList<string, string>() { DisplayName = custEntity.Name, Value = custEntity.Id });
                }
            }
        }
        public string _categoryText;
		/// <summary>
		/// Empty text resets the whole category filter. Any other text refilters the category
		/// dropdown and rebuilds the subcategories for the current subcategory text.
		/// </summary>
		public string CategoryText
		{
			get { return _categoryText; }
			set
			{
				SetProperty(ref _categoryText, value, nameof(CategoryText));
				if (string.IsNullOrEmpty(_categoryText))
				{
					// Assigning these properties runs their setters, and each setter calls
					// RefreshList. A single clear therefore triggers several reloads.
					Subcategories?.Clear();	
					SelectedCategory = null;
					SelectedSubcategory = null;
				}
				else
				{
					FillCategories(_categoryText);
                    FillSubCategoryList(_subcategoryText,true);
				}
				RefreshList("");
			}
		}
		private List<string> _groupByClc;
		public List<string> GroupByClc
		{
			get { return _groupByClc; }
			set
			{
				SetProperty(ref _groupByClc, value, nameof(GroupByClc));
			}
		}

		public ObservableCollection<CustomList<string, string>>? Categories { get; set;}
        private CustomList<string, string>? _selectedCategory;
		/// <summary>
		/// Changing the category drops the subcategory field without notifying the view, rebuilds
		/// the subcategory list and then reloads the grid.
		/// </summary>
		public CustomList<string, string>? SelectedCategory
		{
			get { return _selectedCategory; }
			set { 
                _selectedCategory = value; SetProperty(ref _selectedCategory, value, nameof(SelectedCategory));
                _selectedSubcategory = null;
                FillSubCategoryList(SubcategoryText,true);
				RefreshList("");
			}
		}
		/// <summary>
		/// The category dropdown is refilled from a search on the category name, passing paging
		/// arguments 0 and 20. A null search becomes an empty string, and failures are only logged.
		/// </summary>
		private void FillCategories(string searchText)
		{
			try
			{
				PagingControlProject.SortData sortData = new PagingControlProject.SortData("Category", ListSortDirection.Ascending, searchText);

				sortData.SearchText = searchText == null ? string.Empty : searchText;
				if (Categories == null)
				{
					Categories = new ObservableCollection<CustomList<string, string>>();
				}
				Categories.Clear();
				var data = _manageProductCategory.ListProductCategories(0, 20, sortData);
				if (data != null)
				{
					foreach (ProductCategoryEntity custEntity in data)
					{
						Categories.Add(new CustomList<string, string>() { DisplayName = custEntity.Category, Value = custEntity.Id });
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("ProductsViewModel-FillCategories", ex);
			}
		}
        public string _categoryLabelText;

        public string CategoryLabelText
        {
            get { return _categoryLabelText; }
            set { SetProperty(ref _categoryLabelText, value, nameof(CategoryLabelText)); }
        }

        public string _subCategoryLabelText;

        public string SubCategoryLabelText
        {
            get { return _subCategoryLabelText; }
            set { SetProperty(ref _subCategoryLabelText, value, nameof(SubCategoryLabelText)); }
        }
        /// <summary>
        /// Typing is debounced. Each set creates a one-shot timer, because the period is
        /// Timeout.Infinite, and the timer runs FilterItems with the typed value after 1000 ms on a
        /// thread-pool thread.
        /// </summary>
        private System.Threading.Timer _timerSearch;
		private string _searchText = string.Empty;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                try
                {

                    _timerSearch = new System.Threading.Timer(new TimerCallback(FilterItems), value, Timeout.Infinite, Timeout.Infinite);

                    _timerSearch.Change(1000, Timeout.Infinite);

                    // The field is updated at once as well. Only the Filter push waits for the
                    // timer.
                    SetProperty(ref _searchText, value, nameof(SearchText));
                }
                catch (Exception ex)
                {
                    log.Error("InventoryViewModel-SearchText", ex);
                }
            }
        }

        /// <summary>
        /// This starts as a name-ascending SortData. RefreshList, FilterItems and SelectSortColumn
        /// all replace it with a new SortData built from the selected sort column.
        /// </summary>
        private object filter = new PagingControlProject.SortData("Name", ListSortDirection.Ascending);
        public object Filter
        {
            get { return filter; }
            set
            {
                SetProperty(ref filter, value, nameof(Filter));
            }
        }
        /// <summary>
        /// The search text reaches the queries through _searchText, not through the SortData, which
        /// always carries an empty search string.
        /// </summary>
        private void FilterItems(object parameter)
        {
            var value = parameter != null ? parameter.ToString() : null;
			_searchText = value;

            Filter = GetSortData();
        }
        /// <summary>
        /// The parameter is ignored. The method rebuilds the SortData from the selected sort column
        /// and assigns it to Filter.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                log.Debug("Refresh list: " + TableName);

				PagingControlProject.SortData sortData = GetSortData();


					Filter = sortData;
			}
            catch (Exception ex)
            {
                log.Error("InventoryViewModel-RefreshList", ex);
            }
        }
        public InventoryViewModel Service { get; set; }
		/// <summary>
		/// Each read of this property builds a new command instance.
		/// </summary>
		public IAsyncRelayCommand? ReportCommand
		{
			get
			{
				_reportCommand = new AsyncRelayCommand(Report);

				return _reportCommand;
			}
		}

		/// <summary>
		/// The command is created once. It is enabled only while ItemSelected accepts the
		/// parameter.
		/// </summary>
		public ICommand? DetailsCommand
		{
			get
			{
				if (_detailsCommand == null)
				{
					_detailsCommand = new Red_Inventory_Management.Model.RelayCommand(Details, DetailsCanExecute);
				}

				return _detailsCommand;
			}
		}
        private int _startingIndex;
        private int _numberOfRecords;
        private IAsyncRelayCommand _reportCommand;
        public decimal _totalQuantity;
        public decimal _totalValueOfStock;
        private IManagePartners _managePartner;
        private ICommonFuncDI _commonFuncDI;
        private IFileConfigGst _fileConfigGst;
        private IFileConfig _fileConfig;
        private IManageCompanyInformation _manageCompanyInformation;
        private ICommand? _detailsCommand;

        /// <summary>
        /// Both totals are recalculated only on the name or default group-by path of
        /// GetInventoryList. Category and "Id" queries leave the previous figures in place.
        /// </summary>
        public decimal TotalQuantity
		{
			get { return _totalQuantity; }
			set { SetProperty(ref _totalQuantity, value, nameof(TotalQuantity)); }
		}
		public decimal TotalValueOfStock
		{
			get { return _totalValueOfStock; }
			set { SetProperty(ref _totalValueOfStock, value, nameof(TotalValueOfStock)); }
		}
		/// <summary>
		/// The method fetches from index 0 with int.MaxValue records, which replaces List with
		/// every matching row, and then exports that list. Any failure is reported with a message
		/// that assumes the Excel file is open.
		/// </summary>
		private async Task Report()
		{
			UiServices.SetBusyState();
			try
			{
				PagingControlProject.SortData sortData = GetSortData();

				await GetInventoryList(0, int.MaxValue, sortData);
                ExportReport();
            }
			catch (Exception ex)
			{

				NotificationProvider.Error(Common.CommonInfo.Caption, "Please close excel file.: " + ex.Message);

			}
		}
		/// <summary>
		/// Each row becomes a line of fields joined by the [~COMMA~] token. Rows with zero quantity
		/// are skipped, and numbering counts only the rows kept. For example, quantities 5, 0 and
		/// 2.346 give two lines numbered 1 and 2, with quantities 5 and 2.35.
		/// </summary>
		private bool ExportReport()
		{
            StringBuilder stringBuilder = new System.Text.StringBuilder();

            List<Aldavel.ViewModel.Lists.Inventory> inventory = new List<Aldavel.ViewModel.Lists.Inventory>();
            int rowsCount = 1;
			foreach (TransactionBodyListEntity l in List)
			{
				string proName = l.Product.Name;

				var quantity = l.Body.Quantity;


				// The product's unit is used when the row has no unit of its own.
				string unit = string.IsNullOrEmpty(l.Body.Unit) ? l.Product.Unit : l.Body.Unit;
				if (quantity == 0)
				{
					continue;
				}
                stringBuilder.Append($"{rowsCount++}");
                stringBuilder.Append("[~COMMA~]");
                stringBuilder.Append($"{proName}");
                stringBuilder.Append("[~COMMA~]");
                stringBuilder.Append($"{Math.Round(quantity,2)}");
                stringBuilder.Append("[~COMMA~]");
                stringBuilder.Append($"{unit}");
                stringBuilder.AppendLine();
            }

            // The export stops and returns false, after showing a notification, if the HTML
            // template is missing under the application folder.
            string tempFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Templates", "InventoryTemplates", "inventory.html");
            if (!File.Exists(tempFilePath))
            {
                NotificationProvider.Error("Report", $"Template file not found: {tempFilePath}");
                return false;
            }

            // The report folder is created on demand. The file name is fixed, so every export
            // targets the same path.
            string reportFolderPath = _fileConfig.ReportFolderPath;
            if (!Directory.Exists(reportFolderPath))
            {
                Directory.CreateDirectory(reportFolderPath);
            }
            string reportFileName = "Inventory.xlsx";
            string reportFile = Path.Combine(reportFolderPath, reportFileName);
            // The headers follow the same order as the four fields appended for each row.
            List<string> headers = new List<string>(new string[] { "S.No", "Name", "Quantity","Unit"});

			WriteExcelUsingNPOI writeExcelUsingNPOI = new WriteExcelUsingNPOI();
			writeExcelUsingNPOI.CreateFormattedExcel(reportFile,  headers, stringBuilder);
			
			NotificationProvider.Info(Common.CommonInfo.Caption,"Report downloaded at this path -> " + reportFile);
			return true;
		}

		/// <summary>
		/// The sort is always ascending on the selected column, with an empty search string.
		/// </summary>
		private PagingControlProject.SortData GetSortData()
		{
			return new PagingControlProject.SortData(_selectSortColumn, ListSortDirection.Ascending, "");
		}
		private bool DetailsCanExecute(object parameter)
		{
			return ItemSelected(parameter);
		}
		private void Details(object parameter)
		{
			try
			{
				log.Debug(TableName + " - details button");

				// Parsing ignores case. A null or unknown group-by leaves groupBy null, and the
				// details view then groups by Name.
				Enum.TryParse(typeof(GroupByEnum), _selGroupBy, true, out object? groupBy);
				GroupByEnum selGroupBy = GroupByEnum.Name;
				if (groupBy != null)
				{
					selGroupBy = (GroupByEnum)groupBy;
				}

                // This requires SelectedItem to be set. The product's id and name and the group-by
                // value are passed as extra constructor arguments, and the service provider
                // supplies the rest.
                var viewModel = ActivatorUtilities.CreateInstance<Red_Inventory_Management.ViewModel.InventoryDetailsViewModel>(_serviceProvider, SelectedItem.Product.Id, SelectedItem.Product.Name,selGroupBy);

                ListDetailsWindow window = new ListDetailsWindow { DataContext = viewModel };

                // The window is made top-most before it is shown.
                CommonAldavel.TopMostWindow(window);

				window.Show();

			}
			catch (Exception ex)
			{
				log.Error("InventoryViewModel-Details", ex);
			}
		}
        /// <summary>
        /// The count is filtered by search text and by the selected category and subcategory, as
        /// GetInventoryList lists them, but not by group-by. It returns 0 on error.
        /// </summary>
        public async Task<int> GetTotalCount()
        {
            try
            {
                // In the category branch, the full matching list is fetched with null sort data
                // and counted in memory.
                int count = _selectedCategory?.Value != null
                    ? _manageTransactions.ListInventoryByCategory(_searchText, 0, int.MaxValue, null, _selectedCategory.Value, _selectedSubcategory?.Value).Count
                    : await _manageTransactions.ListInventoryCountAsync(_searchText);

                return count;
            }
            catch (Exception ex)
            {
                log.Error("InventoryViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// An empty collection is returned at once. The real rows arrive later, when the background
        /// task finishes and assigns List. Errors from that task are dropped silently.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                GetInventoryList(startingIndex, numberOfRecords, sortData).FireAndForget((result =>
                {
                    List = result.ToList();
                }), error =>
                {
                });

                return new List<object>();
            }
            catch (Exception ex)
            {

                log.Error("InventoryViewModel-GetRecordsBy", ex);
                return new List<object>();
            }
        }
        /// <summary>
        /// Category and subcategory are re-resolved from the typed text on every call. A name that
        /// matches overwrites the selection, while a name that does not match leaves the earlier
        /// selection in place.
        /// </summary>
        private async Task<ICollection<TransactionBodyListEntity>> GetInventoryList(int startingIndex, int numberOfRecords, object sortData)
        {
            var catEntity = _manageProductCategory.GetCategoryByName(_categoryText);
            if (catEntity != null) {
                _selectedCategory = new CustomList<string, string>() { DisplayName = catEntity.Category, Value = catEntity.Id };
            }
            var subCatEntity = _manageProductsSubCategories.GetProductSubCategoryByName(_subcategoryText);
            if (subCatEntity != null)
            {
                _selectedSubcategory = new CustomList<string, string>() { DisplayName = subCatEntity.Name, Value = subCatEntity.Id };
            }
            _startingIndex = startingIndex;
            _numberOfRecords = numberOfRecords;
            // The query is chosen as follows. A category with a subcategory filters by both. A
            // category alone filters with a null subcategory. With no category, group-by Name or
            // null uses the async inventory list, and any other group-by uses the by-name listing.
            if (_selectedCategory != null && _selectedCategory.Value != null && _selectedSubcategory != null && _selectedSubcategory.Value != null)
            {
                List = _manageTransactions.ListInventoryByCategory(_searchText, startingIndex, numberOfRecords, sortData, _selectedCategory.Value, _selectedSubcategory.Value);

                return List;
            }
            else if(_selectedCategory != null && _selectedCategory.Value != null)
            {
				if (_selectedSubcategory == null || _selectedSubcategory.Value == null)
				{
					List = _manageTransactions.ListInventoryByCategory(_searchText, startingIndex, numberOfRecords, sortData, _selectedCategory.Value, null);

					return List;
				}
			}
            if(_selGroupBy == null || _selGroupBy == GroupByEnum.Name.ToString()) {
				List = await _manageTransactions.ListInventoryAsync(_searchText, startingIndex, numberOfRecords, sortData);
                // If nothing matches, the search text is tried as a product code.
                if (List.Count == 0) {
                    //searching product by product code
					List = GetListBasedOnnProductCode(startingIndex, numberOfRecords, sortData);
				}

				// Totals are computed in the background over every row for the same search,
				// counting only positive quantities. Stock value is quantity times SellPriceA,
				// rounded to two places. For example, quantities 3 and -1 at prices 10 and 4 give
				// a quantity of 3 and a value of 30.
				_manageTransactions.ListInventoryAsync(_searchText, 0, int.MaxValue, sortData).FireAndForget((result =>
				{
					var sum = result.Where(x => x.Body.Quantity > 0).Where(x=>x.Body != null).Sum(x => x.Body.Quantity);
					TotalQuantity = Math.Round(sum,2);
					var sumOfValueOfStock = result.Where(x => x.Body.Quantity > 0).Where(x=>x.Body != null).Sum(x => x.Body.Quantity * x.Product.SellPriceA);
					TotalValueOfStock = Math.Round(sumOfValueOfStock,2);
				}), error =>
				{
					NotificationProvider.Error(Common.CommonInfo.Caption, error.Message);
				});
				return List;
            }

            List = _manageTransactions.ListInventoryByName(_searchText, startingIndex, numberOfRecords, sortData);
			return List;
        }

		/// <summary>
		/// The first product code matching the search text is looked up. When one is found,
		/// _searchText is replaced by that product's name, and the replaced text stays in place for
		/// later count and list calls.
		/// </summary>
		private List<TransactionBodyListEntity> GetListBasedOnnProductCode(int startingIndex, int numberOfRecords, object sortData)
		{
			List<TransactionBodyListEntity> transactionBodyLists = new List<TransactionBodyListEntity>();
			var productCodeEntity = _manageProductCodes.ListProductCodes(_searchText).FirstOrDefault();
			if (productCodeEntity != null) {
				 // The product lookup returns a collection, and only its first item is used.
				 var productEntity = _manageProducts.GetProductById(productCodeEntity.ProductId).FirstOrDefault();
				_searchText = productEntity.Name;
			}

			// The branching follows GetInventoryList but uses the synchronous ListInventory for
			// the fallback cases.
			if (_selectedCategory != null && _selectedCategory.Value != null && _selectedSubcategory != null && _selectedSubcategory.Value != null)
			{
				transactionBodyLists = _manageTransactions.ListInventoryByCategory(_searchText, startingIndex, numberOfRecords, sortData, _selectedCategory.Value, _selectedSubcategory.Value);

			}
			else if (_selectedCategory != null && _selectedCategory.Value != null)
			{
				if (_selectedSubcategory == null || _selectedSubcategory.Value == null)
				{
					transactionBodyLists = _manageTransactions.ListInventoryByCategory(_searchText, startingIndex, numberOfRecords, sortData, _selectedCategory.Value, null);
                }
				else
				{	
                    transactionBodyLists = _manageTransactions.ListInventory(_searchText, startingIndex, numberOfRecords, sortData);
				}
			}
			else 
            {
                transactionBodyLists = _manageTransactions.ListInventory(_searchText, startingIndex, numberOfRecords, sortData);
            }
			return transactionBodyLists;
		}
		/// <summary>
		/// The command is always enabled. It opens the details window for the first row of the
		/// current page, and does nothing when the list is empty.
		/// </summary>
		public ICommand? SubmitCommand
		{
			get
			{
				if (_submitCommand == null)
				{
					_submitCommand = new Red_Inventory_Management.Model.RelayCommand(Submit, x => true);
				}
				return _submitCommand;
			}
		}

		private void Submit(object parameter)
		{
			if (List.Count > 0)
			{
				SelectedItem = List.FirstOrDefault();
				Details(null);
			}
		}
		public ICommand _submitCommand;
		private List<string> _sortList;
		public List<string> SortList
		{
			get { return _sortList; }
			set
			{
				SetProperty(ref _sortList, value, nameof(SortList));
			}
		}
		/// <summary>
		/// The command is only stored and exposed here; nothing in this class assigns it.
		/// </summary>
		public ICommand HeaderClickCommand
		{
			get
			{
				return _headerClickCommand;
			}

			set
			{
				SetProperty(ref _headerClickCommand, value, nameof(HeaderClickCommand));
			}
		}

		ICommand _headerClickCommand;
		/// <summary>
		/// The constructor overwrites this default with an entry from SortList.
		/// </summary>
		private string _selectSortColumn = "Quantity";
		/// <summary>
		/// Choosing a column pushes a new Filter, which reloads the grid with that column.
		/// </summary>
		public string SelectSortColumn
		{
			get
			{
				return _selectSortColumn;
			}
			set
			{
				SetProperty(ref _selectSortColumn, value, nameof(SelectSortColumn));


				PagingControlProject.SortData sortData = GetSortData();

				Filter = sortData;
			}
		}

        /// <summary>
        /// One logger serves the whole class and is named after its declaring type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

    }
}
