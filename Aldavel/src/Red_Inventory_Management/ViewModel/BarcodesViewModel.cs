/*
 * Presents barcodes in a paged table sorted newest first and opens a modal dialog, built through
 * dependency injection, to add or edit a barcode. The class can be built parameterless, which uses
 * a default CommonFuncDI helper and shows the import button, or with injected services through
 * base(false, "Barcode"), which hides that button; both paths run Init, which sets labels and
 * commands and checks the store type. Search text from FilterItems is kept in _searchText and read
 * by GetSortData, GetTotalCount and GetRecordsBy. Each refresh replaces Filter with a new
 * SortData, and GetRecordsBy stores the fetched page in List.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Aldavel.Model;
using Aldavel.ViewModel;

namespace Red_Inventory_Management.ViewModel
{

    public class BarcodesViewModel : TableModel<BarcodeEntity>, IPageControlContract, IPageViewModel
    {
        #region Variable

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Starts as a Name-ascending SortData with null search text; the first refresh or filter
        /// replaces it with the CreatedTime-descending SortData from GetSortData.
        /// </summary>
        private object filter = new SortData("Name", System.ComponentModel.ListSortDirection.Ascending, null);
        public bool _showImage = false;
        /// <summary>
        /// Default helper that ReadVisibility falls back to when the injection constructor has not
        /// set _commonFuncDI.
        /// </summary>
        private ICommonFuncDI commonFuncDI = new CommonFuncDI();

        #endregion

        #region Property
        public object Filter
        {
            get { return filter; }
            set { SetProperty(ref filter, value); }
        }

        public bool ShowImage
        {
            get { return _showImage; }
            set { SetProperty(ref _showImage, value); }
        }

        public BarcodesViewModel Service { get; set; }
        public ICommand ProductEditCommand { get; set; }
        public ICommand ProductDeleteCommand { get; set; }
        public event EventHandler<EventArgs<string>> ViewChanged;
        #endregion

        #region Constructor

        /// <summary>
        /// Used without injection, so _commonFuncDI and the injected manager fields keep their null
        /// defaults; an exception from Init is caught and logged here.
        /// </summary>
        public BarcodesViewModel()
        {
            try
            {
                Service = this;
                Init("1");
                ShowImportButton = true;
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-GetTotalCount", ex);
            }

        }

        private int _showColumnForMedicalOnly;
        /// <summary>
        /// Shared by both constructors, and PageId comes from the argument ("1" for the
        /// parameterless constructor). ShowColumnForMedicalOnly is 30 when CommonInfo.StoreType
        /// equals the description text of the Medical_Store enum value, and 0 for any other store
        /// type.
        /// </summary>
        private void Init(string pageIndex)
        {
            PageId = pageIndex;
            Title = "View 1";
            ItemName = "Barcode";
            TableName = "Barcode";
            ProductEditCommand = new RelayCommand(EditItem);
            ProductDeleteCommand = new RelayCommand(DeleteItem);
            ShowColumnForMedicalOnly = CommonInfo.StoreType == CommonFunc.GetEnumDescription(CommonInfo.StoreTypes.Medical_Store) ? 30 : 0;
            ReadVisibility();
        }

        /// <summary>
        /// Builds the settings path from CommonInfo.SystemFilePath and the file name for the
        /// current store type. If that file is absent it returns at once; otherwise the XML is
        /// loaded into xDoc.
        /// </summary>
        private void ReadVisibility()
        {
            // _commonFuncDI is assigned only by the injection constructor. Through the
            // parameterless constructor it is null here, so the initialized commonFuncDI is used.
            string settingFileName = (_commonFuncDI ?? commonFuncDI).GetSettingFileName(CommonInfo.StoreType);
            string fullFilePath = CommonInfo.SystemFilePath + @"//" + settingFileName;
            if (!File.Exists(fullFilePath))
            {
                return;
            }
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(fullFilePath);

        }

        public int ShowColumnForMedicalOnly
        {
            get { return _showColumnForMedicalOnly; }
            set
            {
                SetProperty(ref _showColumnForMedicalOnly, value);
            }
        }

        #region IPageViewModel
        public string PageId { get; set; }
        public string Title { get; set; }

        public CommonLib.ICommonFuncDI _commonFuncDI;
        private ICommand _goTo2;
        private ICommand _goTo3;
        private IManageProducts _manageProducts;
        private IManagePartners _managePartners;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageTransactions _manageTransactions;
        private IServiceProvider _serviceProvider;

        /// <summary>
        /// Resolved by dependency injection, with pageIndex defaulting to "1". _commonFuncDI is
        /// assigned before Init runs so that ReadVisibility uses the injected helper instead of the
        /// default one. This constructor has no try block, so a failure in Init reaches the caller.
        /// </summary>
        public BarcodesViewModel(ICommonFuncDI commonFuncDI, IManageProducts manageProducts, IManagePartners managePartners, IManageCompanyInformation manageCompanyInformation,
            IManageTransactions manageTransactions, IServiceProvider serviceProvider, string pageIndex = "1") : base(false, "Barcode")
        {
            Service = this;
            this._commonFuncDI = commonFuncDI;
            Init(pageIndex);
            ShowImportButton = false;
            _manageProducts = manageProducts;
            _managePartners = managePartners;
            _manageCompanyInformation = manageCompanyInformation;
            _manageTransactions = manageTransactions;
            _serviceProvider = serviceProvider;
        }

        #endregion
        #endregion

        #region Method

        /// <summary>
        /// The parameter is cast to BarcodeEntity and becomes SelectedItem; an argument of another
        /// type throws InvalidCastException, which the catch logs.
        /// </summary>
        protected override void DeleteItem(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (BarcodeEntity)parameter;
                }
                SelectedItem = (BarcodeEntity)parameter;
                string name = SelectedItem.Name;
                if (MessageBox.Show("Do You Want to Delete " + name + "?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    log.Debug("Delete " + this.ItemName + " button");
                }
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-DeleteItem", ex);
            }
        }

        /// <summary>
        /// A null parameter keeps the current SelectedItem. The dialog edits a separate
        /// BarcodeEntity filled from it by EntityCloner.
        /// </summary>
        protected override void EditItem(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (BarcodeEntity)parameter;
                }

                log.Debug("Edit " + ItemName + " button");
                BarcodeEntity editItem = new BarcodeEntity();
                EntityCloner.CloneProperties(SelectedItem, editItem);
                // ActivatorUtilities picks an EditBarcodeViewModel constructor, fills the entity,
                // the bool and ItemName from the given arguments, and resolves its other
                // parameters from _serviceProvider.
                EditItemModel<BarcodeEntity> EPVM = ActivatorUtilities.CreateInstance<EditBarcodeViewModel>(_serviceProvider, editItem, false, ItemName);
                EPVM.WindowState = WindowState.Normal;
                EditItemWindow editWin = new EditItemWindow
                {
                    DataContext = EPVM
                };
                CommonAldavel.TopMostWindow(editWin);

                editWin.ShowDialog();
                // Only a saved dialog refreshes the list; the notification names the entity
                // returned in EPVM.Item.
                if (EPVM.SaveEdit)
                {
                    editItem = EPVM.Item;
                    NotificationProvider.Info("Barcode saved", $"Barcode name:{editItem.Name}");
                    RefreshList(parameter);
                }
            }
            catch (Exception ex)
            {
                log.Error("BarcodesViewModel-EditItem", ex);
            }
        }
        /// <summary>
        /// Public entry point to the protected NewItem, passing the parameter through unchanged.
        /// </summary>
        public void NewBarcode(object param)
        {
            this.NewItem(param);
        }
        protected override void NewItem(object parameter)
        {
            try
            {
                log.Debug("New " + ItemName + " button");
                EditItemModel<BarcodeEntity> EPVM;
                BarcodeEntity newItem = new BarcodeEntity();
                // Passes a fresh BarcodeEntity and true, where EditItem passes a clone and false.
                EPVM = ActivatorUtilities.CreateInstance<EditBarcodeViewModel>(_serviceProvider, newItem, true, ItemName);
                EPVM.WindowState = WindowState.Normal;
                // Only the add dialog turns the minimize button off; EditItem does not set it.
                EPVM.HasMinimizeButton = false;
                EditItemWindow editWin = new EditItemWindow
                {
                    DataContext = EPVM
                };
                CommonAldavel.TopMostWindow(editWin);

                editWin.ShowDialog();
                if (EPVM.SaveEdit)
                {
                    newItem = EPVM.Item;
                    NotificationProvider.Info(Common.CommonInfo.Caption, $"Barcode Name:{newItem.Name}");
                    RefreshList(parameter);
                }
            }
            catch (Exception ex)
            {
                log.Error("BarcodesViewModel-NewItem", ex);
            }
        }

        /// <summary>
        /// Points Service at this instance and assigns a fresh SortData to Filter; the parameter is
        /// not read here.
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
        /// Raw search text from FilterItems, stored untrimmed; GetSortData turns null into an empty
        /// string.
        /// </summary>
        string _searchText;
        protected override void FilterItems(object parameter)
        {
            try
            {
                string str = parameter?.ToString();
                _searchText = str;
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-FilterItem", ex);
            }
        }

        #region Paging
        /// <summary>
        /// Normalises _searchText in place, so after the first call it is never null. The sort is
        /// always CreatedTime descending, newest first.
        /// </summary>
        private SortData GetSortData()
        {
            _searchText = _searchText == null ? "" : _searchText;
            return new SortData("CreatedTime", ListSortDirection.Descending, _searchText);
        }

        public async Task<int> GetTotalCount()
        {
            try
            {
                // The 1 ms delay makes the count run as a continuation after the method has
                // already returned a task.
                await Task.Delay(1);
                SortData sortData = GetSortData();
                // The total counts the barcodes that GetRecordsBy lists.
                int count = ManageBarcodes.ListBarcodes(_searchText).Count;
                return count;
            }
            catch (Exception ex)
            {
                log.Error("ProductsViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// The page is loaded with the current _searchText plus the start, size and sort passed in
        /// by the caller, and is stored in List. On failure, an exception whose message contains
        /// get_LazyLoader also shows a restart prompt; every failure is logged and yields an empty
        /// list.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                List = ManageBarcodes.ListBarcodes(_searchText, startingIndex, numberOfRecords, sortData);
                return new List<object>();
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("get_LazyLoader"))
                {
                    MessageBox.Show("Please restart application.");
                }
                log.Error("ProductsViewModel-GetRecordsBy", ex);
                return new List<object>();
            }
        }
        #endregion

        #endregion

    }
}
