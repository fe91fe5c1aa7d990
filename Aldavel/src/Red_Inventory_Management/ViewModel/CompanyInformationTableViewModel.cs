/*
 * Manages the company table: paged listing, search, a modal dialog to add or edit a company,
 * deletion, and events that tell listeners when a company is added, updated or made primary. All
 * collaborators come in through the constructor, and the edit dialogs are produced by the injected
 * IFactory. The dialog's OnSave, OnSaveCompany and OnUpdateCompany callbacks are relayed as this
 * class's OnChangePrimaryCompany, OnAddCompany and OnUpdateCompany events. NewItem enforces a
 * company limit per software type before it opens its dialog, and the constructor opens that
 * dialog at once when no company exists yet.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using DataLayer;
using EntityLayer;
using log4net;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aldavel.Model;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Interfaces;

namespace Red_Inventory_Management.ViewModel
{
    public class CompanyInformationTableViewModel : TableModel<CompanyInformationEntity>, IPageControlContract
    {
        #region Variable

        private ICommonFuncDI _commonFunDI;
        private IExpire _expire;
        private IManageCompanyInformation _manageCompanyInformation;
        private IServiceProvider _serviceProvider;
        private IManageProductCategory _manageProductCategory;
        private IFactory _factory;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructor
        /// <summary>
        /// If the first page of companies is empty, NewItem runs during construction. No outside
        /// code can have subscribed to the events by then, so a company added here raises
        /// OnAddCompany and OnChangePrimaryCompany to nobody. An exception from ListCompanies is
        /// logged, and construction still completes.
        /// </summary>
        public CompanyInformationTableViewModel(ICommonFuncDI commonFuncDI, IExpire expire, IManageCompanyInformation manageCompanyInformation,
            IServiceProvider serviceProvider, IFactory factory, IManageProductCategory manageProductCategory)
        {
            try
            {
                ItemName = "Company";
                TableName = "Company information";
                CompanyEditCommand = new RelayCommand(EditItem);
                CompanyDeleteCommand = new RelayCommand(DeleteItem);
                this._commonFunDI = commonFuncDI;
                _manageCompanyInformation = manageCompanyInformation;
                _expire = expire;
                _serviceProvider = serviceProvider;
                _manageProductCategory = manageProductCategory;
                _factory = factory;
                var companyList = _manageCompanyInformation.ListCompanies(0, 10, "");
                if (companyList.Count == 0)
                {
                    this.NewItem("");
                }
            }
            catch (Exception ex)
            {
                log.Error("CompanyInformationViewModel", ex);
            }
        }

        #endregion

        #region Property

        /// <summary>
        /// The getter builds a new command on every read; executing it replaces Filter with the
        /// SortData passed in.
        /// </summary>
        public CommunityToolkit.Mvvm.Input.RelayCommand<SortData> SortCommand => new CommunityToolkit.Mvvm.Input.RelayCommand<SortData>((sort) =>
        {
            Filter = sort;
        });

        #region Filter
        private object filter = null;
        public object Filter
        {
            get { return filter; }
            set { SetProperty(ref filter, value); }
        }

        #endregion
        public CompanyInformationTableViewModel Service { get; set; }
        public ICommand CompanyEditCommand { get; set; }
        public ICommand CompanyDeleteCommand { get; set; }

        /// <summary>
        /// Raised with the Id of a saved company under the conditions checked in EPVM_OnSave and
        /// EPVM_OnSaveCompany.
        /// </summary>
        public event dlgChangePrimaryCompany OnChangePrimaryCompany;

        /// <summary>
        /// Both events carry the company's name and Id, name first, in a CustomList.
        /// </summary>
        public event dlgAddCompany OnAddCompany;
        public event dlgAddCompany OnUpdateCompany;

        #endregion

        #region Method

        /// <summary>
        /// A non-null parameter is cast to CompanyInformationEntity and selected; with none, the
        /// existing selection is used. If that selection is also null, reading Name throws and the
        /// catch only logs it. A false result from DeleteCompany is shown as the company still
        /// being referenced, and the list is left as it was.
        /// </summary>
        protected override void DeleteItem(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (CompanyInformationEntity)parameter;
                }
                string name = SelectedItem.Name;
                if (MessageBox.Show("Do You Want to Delete " + name + "?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    log.Debug("Delete " + this.ItemName + " button");
                    if (_manageCompanyInformation.DeleteCompany(SelectedItem))
                    {
                        RefreshList(parameter);
                        RefreshUserControlList();
                        NotificationProvider.Info("Company Information deleted", $"Comapany name:{name}");
                    }
                    else
                    {
                        NotificationProvider.Error("Delete Company Information error", "This company is set to one or more information");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("CompanyInformationViewModel-DeleteItem", ex);
            }
        }

        /// <summary>
        /// Signatures for the events above; dlgAddCompany serves both OnAddCompany and
        /// OnUpdateCompany.
        /// </summary>
        public delegate void dlgChangePrimaryCompany(string Id);
        public delegate void dlgAddCompany(CustomList<string, string> company);
        /// <summary>
        /// Edits a copy, filled from SelectedItem by EntityCloner, in a maximised dialog from the
        /// factory. Unlike NewItem, it also wires OnSave and OnUpdateCompany, so saving an existing
        /// company can raise OnChangePrimaryCompany and OnUpdateCompany. Handlers are attached to a
        /// new view model on each call.
        /// </summary>
        protected override void EditItem(object parameter)
        {
            try
            {
                if (parameter != null)
                {
                    SelectedItem = (CompanyInformationEntity)parameter;
                }
                log.Debug($"Edit {ItemName} button");
                CompanyInformationEntity editCompany = new CompanyInformationEntity();
                EntityCloner.CloneProperties(SelectedItem, editCompany);

                EditCompanyInformationViewModel EPVM = _factory.GetEditCompanyInformationObject(editCompany, false, ItemName, _commonFunDI);
                EPVM.WindowState = WindowState.Maximized;
                EditItemWindow editWin = new EditItemWindow
                {
                    DataContext = EPVM
                };
                EPVM.OnSave += EPVM_OnSave;
                EPVM.OnSaveCompany += EPVM_OnSaveCompany;
                EPVM.OnUpdateCompany += EPVM_OnUpdateCompany;
                CommonAldavel.TopMostWindow(editWin);

                editWin.ShowDialog();
                if (EPVM.SaveEdit)
                {
                    // OnSave always returns null, so after a save editCompany holds null.
                    editCompany = OnSave(parameter, EPVM);
                }
            }
            catch (Exception ex)
            {
                log.Error("CompanyInformationViewModel-DeleteItem", ex);
            }
        }

        /// <summary>
        /// Re-raises the dialog's update as this class's OnUpdateCompany; nothing happens when no
        /// one is subscribed.
        /// </summary>
        private void EPVM_OnUpdateCompany(CompanyInformationEntity Item)
        {
            this.OnUpdateCompany?.Invoke(new CustomList<string, string>(Item.Name, Item.Id));
        }

        /// <summary>
        /// Shows a notification, then refreshes the table and the user control list. If EPVM is
        /// null, the interpolated name in the notification is empty.
        /// </summary>
        private CompanyInformationEntity OnSave(object parameter, EditCompanyInformationViewModel EPVM)
        {
            NotificationProvider.Info("Company Information saved", $"Information name:{EPVM?.Name}");
            RefreshList(parameter);
            RefreshUserControlList();
            return null;
        }

        /// <summary>
        /// Raises OnChangePrimaryCompany only for the company that GetSelectedCompanyId reports;
        /// e.g. saving Id "B" while "A" is selected raises nothing.
        /// </summary>
        private void EPVM_OnSave(CompanyInformationEntity Item)
        {
            if (OnChangePrimaryCompany != null && _commonFunDI.GetSelectedCompanyId() == Item.Id)
            {
                OnChangePrimaryCompany(Item.Id);
            }
        }

        /// <summary>
        /// The limits are counted from the first page of ListCompanies with page size 10, which is
        /// enough because the highest limit is 6. Trial allows 2 companies whatever the database;
        /// with a local database (useWebDatabase false), Standard allows 4, and Premium or License
        /// allow 6. For example, a Standard install with 4 local companies is refused, while the
        /// same install on the web database passes these checks. No other software type is limited
        /// here.
        /// </summary>
        protected override void NewItem(object parameter)
        {
            try
            {
                log.Debug($"New {ItemName} button");
                if (_expire.SoftwareType == SoftwareType.Trial && _manageCompanyInformation.ListCompanies(0, 10, "").Count >= 2)
                {
                    NotificationProvider.Error(CommonInfo.Caption, "In trial version only two company allowed.");
                    return;
                }
                if (CommonBusniess.useWebDatabase == false && _expire.SoftwareType == SoftwareType.Standarad && _manageCompanyInformation.ListCompanies(0, 10, "").Count >= 4)
                {
                    NotificationProvider.Error(CommonInfo.Caption, "In Standard version only four companies allowed.If you wan to add more please upgrade to premium.");
                    return;
                }
                if (CommonBusniess.useWebDatabase == false && (_expire.SoftwareType == SoftwareType.Premium || _expire.SoftwareType == SoftwareType.License))
                {
                    if (_manageCompanyInformation.ListCompanies(0, 10, "").Count >= 6)
                    {
                        NotificationProvider.Error(CommonInfo.Caption, "In Premium version only six companies allowed.If you want to add more please contact sales.");
                        return;
                    }
                }

                CompanyInformationEntity newCompany = new CompanyInformationEntity();
                EditCompanyInformationViewModel EPVM = _factory.GetEditCompanyInformationObject(newCompany, true, ItemName, _commonFunDI);
                EPVM.WindowState = WindowState.Normal;
                EditItemWindow editWin = new EditItemWindow
                {
                    DataContext = EPVM
                };
                // Only OnSaveCompany is wired for a new company, so adding one raises OnAddCompany
                // and, if the company is flagged primary, OnChangePrimaryCompany.
                EPVM.OnSaveCompany += EPVM_OnSaveCompany;
                CommonAldavel.TopMostWindow(editWin);

                editWin.ShowDialog();
                if (EPVM.SaveEdit)
                {
                    newCompany = EPVM.Item;
                    // The ?. lets a null EPVM.Item still produce a notification, with an empty
                    // name.
                    NotificationProvider.Info("Company information added", $"Information name:{newCompany?.Name}");
                    RefreshList(parameter);
                }
            }
            catch (Exception ex)
            {
                log.Error("CompanyInformationViewModel-NewItem", ex);
            }
        }

        /// <summary>
        /// Wired by both NewItem and EditItem. It relays each saved company as OnAddCompany, then
        /// raises OnChangePrimaryCompany when IsPrimaryCompany is true; a null flag counts as
        /// false.
        /// </summary>
        private void EPVM_OnSaveCompany(CompanyInformationEntity Item)
        {
            this.OnAddCompany?.Invoke(new CustomList<string, string>(Item.Name, Item.Id));
            if (OnChangePrimaryCompany != null)
            {
                if (Item.IsPrimaryCompany.GetValueOrDefault())
                {
                    OnChangePrimaryCompany(Item.Id);
                }
            }
        }

        /// <summary>
        /// Assigns Filter a Category-ascending SortData with empty search text and points Service
        /// at this instance; the parameter is not read.
        /// </summary>
        protected override void RefreshList(object parameter)
        {
            try
            {
                log.Debug($"Refresh {ItemName} list");
                Service = this;
                Filter = new SortData("Category", ListSortDirection.Ascending, "");
            }
            catch (Exception ex)
            {
                log.Error("CompanyInformationViewModel-DeleteItem", ex);
            }
        }

        protected override void FilterItems(object parameter)
        {
            try
            {
                // Trims the parameter and keeps null as null, e.g. " main " becomes "main".
                _searchText = parameter != null ? parameter.ToString().Trim() : null;
                Filter = GetSortData();
            }
            catch (Exception ex)
            {
                log.Error("CompanyInformationViewModel-FilterItems", ex);
            }
        }
        string _searchText = "";

        /// <summary>
        /// Sorts by Category ascending with the current search text.
        /// </summary>
        public SortData GetSortData()
        {
            return new SortData("Category", ListSortDirection.Ascending, _searchText);
        }

        public async Task<int> GetTotalCount()
        {
            try
            {
                // The 100 ms delay postpones the count, so the method returns its task first.
                await Task.Delay(100);
                SortData sort = GetSortData();
                // The total comes from the companies being listed.
                int count = _manageCompanyInformation.ListCompanies(0, int.MaxValue, sort.SearchText).Count;
                return count;
            }
            catch (Exception ex)
            {
                log.Error("CompanyInformationViewModel-GetTotalCount", ex);
                return 0;
            }
        }

        /// <summary>
        /// Paging uses the start and size from the caller and the search text from the sortData
        /// argument; the sort field itself is not passed on. If sortData is not a SortData, the as
        /// cast gives null and the dereference throws, so the catch logs and returns an empty list.
        /// The fetched page is stored in List.
        /// </summary>
        public ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                SortData sortDataNew = sortData as SortData;
                List = _manageCompanyInformation.ListCompanies(startingIndex, numberOfRecords, sortDataNew.SearchText);
                return new List<object>();
            }
            catch (Exception ex)
            {
                log.Error("CompanyInformationViewModel-GetRecordsBy", ex);
                return new List<object>();
            }
        }

        #endregion

    }
}
