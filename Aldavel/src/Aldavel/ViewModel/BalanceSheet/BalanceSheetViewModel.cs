/*
 * Builds the balance sheet screen's state. It loads the stored balance sheet rows into four
 * sections: current and fixed assets, and current and long term liabilities. It adds a receivable
 * and a payable figure summed from partner transactions. From these it works out the totals and a
 * balanced or not balanced status. Rows are added and edited in a separate EditItemWindow backed
 * by a BalanceSheetEntryViewModel. Its OnSave and OnDelete events change the sections here, and
 * Save then writes every named row back and recomputes the totals. Each row's own OnUpdate and
 * OnDelete events lead to the same recalculation or deletion path.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using DevExpress.Mvvm.Native;
using EntityLayer.TableEntity;
using log4net;
using PagingControlProject;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Aldavel.ViewModel.BalanceSheet
{
    /// <summary>
    /// The four section collections are separate, but Save, RemoveFromSections and the totals
    /// always treat them together, in the order current assets, fixed assets, current liabilities,
    /// long term liabilities.
    /// </summary>
    public class BalanceSheetViewModel : BindableBase
    {
        /// <summary>
        /// Each section holds only rows whose AccountType and SubCategory match it. LoadSampleData
        /// replaces all four collections at once; the add, edit and delete handlers change them
        /// item by item.
        /// </summary>
        private ObservableCollection<BalanceSheetItem> _currentAssets;
        private ObservableCollection<BalanceSheetItem> _fixedAssets;
        private ObservableCollection<BalanceSheetItem> _currentLiabilities;
        private ObservableCollection<BalanceSheetItem> _longTermLiabilities;
        /// <summary>
        /// Receives the stack traces caught in the constructor and in SelectRow, and the message
        /// written when Save fails.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ObservableCollection<BalanceSheetItem> CurrentAssets
        {
            get
            {
                return _currentAssets;
            }
            set
            {
                SetProperty(ref _currentAssets, value);
            }
        }

        public ObservableCollection<BalanceSheetItem> FixedAssets
        {
            get
            {
                return _fixedAssets;
            }
            set
            {
                SetProperty(ref _fixedAssets, value);
            }
        }

        public ObservableCollection<BalanceSheetItem> CurrentLiabilities
        {
            get
            {
                return _currentLiabilities;
            }
            set
            {
                SetProperty(ref _currentLiabilities, value);
            }
        }

        public ObservableCollection<BalanceSheetItem> LongTermLiabilities
        {
            get
            {
                return _longTermLiabilities;
            }
            set
            {
                SetProperty(ref _longTermLiabilities, value);
            }
        }
        /// <summary>
        /// Holds the latest LastUpdatedTime among the stored rows, formatted with DATE_FORMAT. The
        /// setter raises a change on every assignment, even when the text is the same.
        /// </summary>
        private string _lastUpdated;
        public string LastUpdated { get => _lastUpdated;
            set
            {
                _lastUpdated = value;
                OnPropertyChanged(nameof(LastUpdated));
            }
        }
        /// <summary>
        /// Written only by CalculateTotal. It is the sum of both asset sections plus Receivable.
        /// </summary>
        public decimal _totalAssets;
        public decimal TotalAssets
        {
            get
            {
                return _totalAssets;
            }
            set
            {
                SetProperty(ref _totalAssets, value);
            }
        }
        /// <summary>
        /// The sum of the positive transaction balances, filled in by CalculuateTotalTransaction
        /// when the sort data asks for the "Receivable" column.
        /// </summary>
        public decimal _receivable;
        public decimal Receivable
        {
            get
            {
                return _receivable;
            }
            set
            {
                SetProperty(ref _receivable, value);
            }
        }

        public decimal _payable;
        public decimal Payable
        {
            get
            {
                return _payable;
            }
            set
            {
                SetProperty(ref _payable, value);
            }
        }

        /// <summary>
        /// Fetches the partner transaction list and fills either Receivable or Payable, depending
        /// on sortData.ColumnName. A column name other than those two changes neither value. The
        /// same list request is made for both columns; only the sign filter applied afterwards
        /// differs.
        /// </summary>
        private void CalculuateTotalTransaction(SortData sortData)
        {
            GetAccountType();
            // The list is requested with AccountType.Both, an empty search text, 0 and
            // int.MaxValue, and the sort data's date range and invoice type.
            var list = _manageTransactions.ListPartnerTransactions("", 0, int.MaxValue, sortData, AccountType.Both);

            if (sortData.ColumnName == "Receivable")
            {
                // With balances of 500, -200 and -300, Receivable becomes 500. If no balance is
                // above zero, the Sum of the empty set gives 0.
                Receivable= list.Where(x =>  x.ListVariable > 0).Sum(x=>x.ListVariable);
                return;
            }

            // Payable is the sum of the negative balances only, so it is zero or below.
            // CalculateTotal therefore subtracts it, so TotalLiabilities rises by its size.
            if (sortData.ColumnName == "Payable")
            {
                Payable = list.Where(x => x.ListVariable < 0).Sum(x=>x.ListVariable);
                return;
            }
        }

        /// <summary>
        /// Maps the user role in CommonInfo to an account type: Admin gives NonGST, User gives GST,
        /// and Manager gives Both. Any other role keeps the GST starting value.
        /// </summary>
        private AccountType GetAccountType()
        {
            AccountType type = AccountType.GST;

            if (Common.CommonInfo.UserRole == RoleEnum.Admin)
            {
                type = AccountType.NonGST;
            }
            else if (Common.CommonInfo.UserRole == RoleEnum.User)
            {
                type = AccountType.GST;
            }
            else if (Common.CommonInfo.UserRole == RoleEnum.Manager)
            {
                type = AccountType.Both;
            }

            return type;
        }

        /// <summary>
        /// Builds the query for the receivable figure. It sorts by "Name" ascending and runs from
        /// the first transaction date to the value GetDateTime1159PMForCurrentTime gives for now.
        /// The query is limited to credit invoices.
        /// </summary>
        private PagingControlProject.SortData GetSortDataForReceivable()
        {
            PagingControlProject.SortData sortData = new PagingControlProject.SortData("Name", System.ComponentModel.ListSortDirection.Ascending, string.Empty);

            sortData.SearchText = "";

            // A null FirstTransactionDate becomes DateTime.MinValue here, so the range then starts
            // at the earliest possible date.
            sortData.FromDate = Common.CommonInfo.FirstTransactionDate.GetValueOrDefault();
            sortData.ToDate = CommonLib.CommonFunc.GetDateTime1159PMForCurrentTime(DateTime.Now);
            // CalculuateTotalTransaction branches on this exact string, so it must match the
            // "Receivable" check there.
            sortData.ColumnName = "Receivable";
            sortData.InvoiceType = InvoiceType.Credit;

            return sortData;
        }

        /// <summary>
        /// Written only by CalculateTotal. It is the sum of both liability sections minus Payable,
        /// and Payable is zero or below.
        /// </summary>
        private decimal _totalLiabilities;
        public decimal TotalLiabilities
        {
            get
            {
                return _totalLiabilities;
            }
            set
            {
                SetProperty(ref _totalLiabilities, value);
            }
        }
        /// <summary>
        /// A get-only collection created empty when the view model is built. TotalEquity is the sum
        /// of its Amount values.
        /// </summary>
        public ObservableCollection<BalanceSheetItem> Equity { get; } = new ObservableCollection<BalanceSheetItem>();


        /// <summary>
        /// Recomputes every total and the balance status, refreshes the computed totals and reloads
        /// LastUpdated from the store. It runs after loading, after each successful Save and
        /// whenever a row raises OnUpdate.
        /// </summary>
        private void CalculateTotal()
        {
            // Example: current assets of 1000, fixed assets of 2000 and a Receivable of 500 give
            // TotalAssets = 3500.
            TotalAssets = CalculateTotal(CurrentAssets) + CalculateTotal(FixedAssets)+Receivable;
            TotalLiabilities = CalculateTotal(CurrentLiabilities) + CalculateTotal(LongTermLiabilities)-Payable;

            // TotalLiabilities must be assigned before this line, because
            // TotalLiabilitiesAndEquity reads it. The comparison is exact decimal equality.
            // Example: liabilities of 2000, Payable of -500 and equity of 1000 give 2500 + 1000 =
            // 3500, which matches assets of 3500, so the status is "Balanced" and the colour
            // green.
            BalanceStatus = TotalAssets == TotalLiabilitiesAndEquity ? "Balanced" : "Not Balanced";
            BalanceStatusColor = TotalAssets == TotalLiabilitiesAndEquity ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;

            // TotalEquity and TotalLiabilitiesAndEquity have no setters, so without this call the
            // screen would keep showing their old values.
            RefreshData();

            // Reads all stored rows again, so LastUpdated reflects what the store now holds. If
            // the list is null or empty, LastUpdated keeps its previous text.
            List<BalanceSheetEntity> balanceSheetEntities = BusinessLayer.ManageBalanceSheet.ListBody(b => true);
            if (balanceSheetEntities != null && balanceSheetEntities.Count > 0)
            {
                // A row with no LastUpdatedTime counts as DateTime.MinValue, so it only decides
                // the result when no row has a time.
                LastUpdated = balanceSheetEntities.Max(x => x.LastUpdatedTime.GetValueOrDefault()).ToString(CommonLib.Constant.DATE_FORMAT);
            }
        }

        /// <summary>
        /// Recomputed from Equity on every read. It raises no change notification of its own, so
        /// the screen only picks up a new value when CalculateTotal or UpdateTotals raises it.
        /// </summary>
        public decimal TotalEquity
        {
            get
            {
                return CalculateTotal(Equity);
            }
        }

        /// <summary>
        /// Computed on every read from TotalLiabilities and the sum of Equity. CalculateTotal
        /// compares TotalAssets against this value.
        /// </summary>
        public decimal TotalLiabilitiesAndEquity
        {
            get
            {
                return TotalLiabilities + TotalEquity;
            }
        }

        /// <summary>
        /// Set once in the constructor from the virtual screen height. FirstHalfHeight is derived
        /// from it there.
        /// </summary>
        private double _screenHeight;
        public double ScreenHeight
        {
            get
            {
                return _screenHeight;
            }
            set
            {
                SetProperty(ref _screenHeight, value);
            }
        }

        private double _firstHalfHeight;
        public double FirstHalfHeight
        {
            get
            {
                return _firstHalfHeight;
            }
            set
            {
                SetProperty(ref _firstHalfHeight, value);
            }
        }

        /// <summary>
        /// Holds "Balanced" or "Not Balanced" once CalculateTotal has run. It is null before that.
        /// </summary>
        public string _balanceStatus;
        public string BalanceStatus
        {
            get
            {
                return _balanceStatus;
            }
            set
            {
                SetProperty(ref _balanceStatus, value);
            }
        }

        /// <summary>
        /// DarkSeaGreen only until the first CalculateTotal sets green or red. It stays
        /// DarkSeaGreen if loading throws before the totals are computed.
        /// </summary>
        public Brush _balanceStatusColor = Brushes.DarkSeaGreen;
        public Brush BalanceStatusColor
        {
            get
            {
                return _balanceStatusColor;
            }
            set
            {
                SetProperty(ref _balanceStatusColor, value);
            }
        }

        /// <summary>
        /// Bound to RefreshData, so it only raises change notifications for the computed totals. It
        /// does not reload rows from the store.
        /// </summary>
        public ICommand RefreshCommand { get; }

        /// <summary>
        /// A working buffer that Save clears and refills from the four sections on each call before
        /// handing it to the store.
        /// </summary>
        private List<EntityLayer.TableEntity.BalanceSheetEntity> list = new List<BalanceSheetEntity>();
        /// <summary>
        /// The source of the partner transactions that Receivable and Payable are summed from.
        /// </summary>
        private BusinessLayer.Interface.IManageTransactions _manageTransactions;

        /// <summary>
        /// Any exception during setup, including one from loading the data, is caught and only its
        /// stack trace is logged. After such an exception the steps that follow the failing one
        /// have not run.
        /// </summary>
        public BalanceSheetViewModel(BusinessLayer.Interface.IManageTransactions manageTransactions)
        {
            try
            {
                // Must be assigned before LoadSampleData, which reaches _manageTransactions
                // through CalculuateTotalTransaction.
                _manageTransactions = manageTransactions;

                RefreshCommand = new RelayCommand(RefreshData);

                LoadSampleData();

                // Example: a virtual screen height of 1080 gives ScreenHeight = 980 and
                // FirstHalfHeight = 196.
                ScreenHeight = SystemParameters.VirtualScreenHeight -100;
                FirstHalfHeight = ScreenHeight / 5;
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Created on first read and reused afterwards. The command parameter names the target
        /// section, "CurrentAsset" or "FixedAsset".
        /// </summary>
        private  ICommand _addAssetCommand;
        public ICommand AddAssetCommand
        {
            get
            {
                if (_addAssetCommand == null)
                {
                    _addAssetCommand = new RelayCommand(AddNewAsset);
                }
                return _addAssetCommand;
            }
        }

        private ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(Save);
                }
                return _saveCommand;
            }
        }

        /// <summary>
        /// Rebuilds the full set of rows from all four sections and hands it to
        /// ManageBalanceSheet.AddOrModifyTransaction in one call. The parameter is the verb for the
        /// message, "Saved", "Updated" or "Delete".
        /// </summary>
        private void Save(object obj)
        {
            list.Clear();
            list.AddRange(CurrentAssets.Select(x => GetBalanceSheetEntity(x)).ToList());
            list.AddRange(FixedAssets.Select(x => GetBalanceSheetEntity(x)).ToList());
            list.AddRange(CurrentLiabilities.Select(x => GetBalanceSheetEntity(x)).ToList());
            list.AddRange(LongTermLiabilities.Select(x => GetBalanceSheetEntity(x)).ToList());

            // Drops rows with a null or empty AccountName, such as blank rows, so they never reach
            // the store.
            list = list.Where(x => !string.IsNullOrEmpty(x.AccountName)).ToList();

            // On success the totals and LastUpdated are recomputed. On failure the sections keep
            // whatever changes were already made to them in memory.
            var result=ManageBalanceSheet.AddOrModifyTransaction(list);
            if (result)
            {
                CalculateTotal();
                // Example: Save("Saved") shows "Saved Successfully.".
                NotificationProvider.Info(Common.CommonInfo.Caption, obj + " Successfully.");
            }
            else
            {
                log.Error("Issue in saving balance sheet.");
                NotificationProvider.Error(Common.CommonInfo.Caption, "Some issue in Saving.");
            }
        }

        /// <summary>
        /// Copies the date, name, type, amount and sub category of a screen row into a store
        /// entity.
        /// </summary>
        private static EntityLayer.TableEntity.BalanceSheetEntity GetBalanceSheetEntity(BalanceSheetItem x)
        {
            // The text is parsed with the same DATE_FORMAT that ConvertToBalanceSheetItem writes.
            // If parsing fails, mDateTime is DateTime.MinValue and that value is stored.
            Boolean result = DateTime.TryParseExact(x.Date
                                      , CommonLib.Constant.DATE_FORMAT
                                      , System.Globalization.CultureInfo.InvariantCulture
                                      , System.Globalization.DateTimeStyles.None
                                      , out DateTime mDateTime);

            return new BalanceSheetEntity()
            {
                DateTime = mDateTime,
                AccountName = x.AccountName,
                AccountType = x.AccountType,
                Amount = x.Amount,
                SubCategory = x.SubCategory
            };
        }

        private ICommand _addLiabilityCommand;
        public ICommand AddLiabilityCommand
        {
            get
            {
                if (_addLiabilityCommand == null)
                {
                    _addLiabilityCommand = new RelayCommand(AddNewLiability);
                }
                return _addLiabilityCommand;
            }
        }

        /// <summary>
        /// Asks the user to confirm, removes the row from its section, then saves the remaining
        /// rows. If the user chooses No, nothing changes.
        /// </summary>
        private void DeleteRow(BalanceSheetItem obj)
        {
            if (obj != null)
            {
                if (obj != null)
                {
                    MessageBoxResult x = MessageBox.Show("Do You Want to Delete Selected Row with Acount "+ obj.AccountName+" and Amount "+obj.Amount.ToString(), Common.CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo);
                    if (x == MessageBoxResult.Yes)
                    {
                        BalanceSheetItem item = obj;

                        // An asset row whose SubCategory is anything other than "Current" is taken
                        // from FixedAssets. Likewise, a liability row that is not "Current" is
                        // taken from LongTermLiabilities.
                        if (item.AccountType == BalanceSheetAccountType.Asset)
                        {
                            if (item.SubCategory == SubCategry.Current.ToString())
                            {
                                CurrentAssets.Remove(item);
                            }
                            else
                            {
                                FixedAssets.Remove(item);
                            }
                        }
                        else if (item.AccountType == BalanceSheetAccountType.Liability)
                        {
                            if (item.SubCategory == SubCategry.Current.ToString())
                            {
                                CurrentLiabilities.Remove(item);
                            }
                            else
                            {
                                LongTermLiabilities.Remove(item);
                            }
                        }
                        // Persists the reduced set of rows and, on success, recomputes the totals.
                        // Save still runs if the AccountType matched neither branch and nothing
                        // was removed.
                        Save("Delete");
                    }
                }
            }
        }

        /// <summary>
        /// Loads every stored row and splits the rows into the four sections, subscribing to each
        /// row's events. It then fills Receivable and Payable and finishes with UpdateTotals, which
        /// computes the totals. Stored rows whose type and sub category match no section are not
        /// shown.
        /// </summary>
        private void LoadSampleData()
        {
            var list = ManageBalanceSheet.ListBody(b => true);

            // The sub category is matched as text against the SubCategry enum names, so only rows
            // holding exactly "Current", "Fixed" or "LongTerm" are placed.
            var list1 = list.Where(x => x.AccountType == BalanceSheetAccountType.Asset && x.SubCategory== SubCategry.Current.ToString()).Select(x => ConvertToBalanceSheetItem(x)).ToList();
            CurrentAssets = CommonLib.CommonFunc.ConvertListToObservableCollection(list1);
            // With these subscriptions, editing a loaded row recomputes the totals, and its delete
            // request goes through DeleteRow with its confirmation.
            CurrentAssets.ForEach(x =>
            {
                x.OnUpdate += BalanceSheetItem_OnUpdate;
                x.OnDelete += BalanceSheetItem_OnDelete;
            });

            var list2 = list.Where(x => x.AccountType == BalanceSheetAccountType.Asset && x.SubCategory == SubCategry.Fixed.ToString()).Select(x => ConvertToBalanceSheetItem(x)).ToList();
            FixedAssets = CommonLib.CommonFunc.ConvertListToObservableCollection(list2);
            FixedAssets.ForEach(x =>
            {
                x.OnUpdate += BalanceSheetItem_OnUpdate;
                x.OnDelete += BalanceSheetItem_OnDelete;
            });

            var list3 = list.Where(x => x.AccountType == BalanceSheetAccountType.Liability && x.SubCategory == SubCategry.Current.ToString()).Select(x => ConvertToBalanceSheetItem(x)).ToList();
            CurrentLiabilities = CommonLib.CommonFunc.ConvertListToObservableCollection(list3);
            CurrentLiabilities.ForEach(x =>
            {
                x.OnUpdate += BalanceSheetItem_OnUpdate;
                x.OnDelete += BalanceSheetItem_OnDelete;
            });

            var list4 = list.Where(x => x.AccountType == BalanceSheetAccountType.Liability && x.SubCategory == SubCategry.LongTerm.ToString()).Select(x => ConvertToBalanceSheetItem(x)).ToList();
            LongTermLiabilities = CommonLib.CommonFunc.ConvertListToObservableCollection(list4);
            LongTermLiabilities.ForEach(x =>
            {
                x.OnUpdate += BalanceSheetItem_OnUpdate;
                x.OnDelete += BalanceSheetItem_OnDelete;
            });

            // Receivable and Payable are computed one after the other, because each call sets only
            // the figure its ColumnName names.
            var sortData = GetSortDataForReceivable();
            CalculuateTotalTransaction(sortData);

            sortData = GetSortDataForPayable();
            CalculuateTotalTransaction(sortData);

            // Runs last so that the totals include both section sums and both transaction figures.
            UpdateTotals();
        }

        /// <summary>
        /// Matches GetSortDataForReceivable except that ColumnName is "Payable", which makes
        /// CalculuateTotalTransaction sum the negative balances.
        /// </summary>
        private SortData GetSortDataForPayable()
        {
            SortData sortData = new SortData("Name", System.ComponentModel.ListSortDirection.Ascending, string.Empty);

            sortData.SearchText = "";

            sortData.FromDate = Common.CommonInfo.FirstTransactionDate.GetValueOrDefault();
            sortData.ToDate = CommonLib.CommonFunc.GetDateTime1159PMForCurrentTime(DateTime.Now);

            sortData.ColumnName = "Payable";
            sortData.InvoiceType = InvoiceType.Credit;

            return sortData;
        }

        /// <summary>
        /// Adds ten blank rows to each section. It then stamps every row in that section, old and
        /// new, with the section's AccountType and SubCategory.
        /// </summary>
        private void GenerateBlankRow()
        {
            AddBlankRow(CurrentAssets);
            CurrentAssets.ForEach(x =>
            {
                x.AccountType = BalanceSheetAccountType.Asset;
                x.SubCategory = SubCategry.Current.ToString();
            });

            AddBlankRow(FixedAssets);
            FixedAssets.ForEach(x =>
            {
                x.AccountType = BalanceSheetAccountType.Asset;
                x.SubCategory = SubCategry.Fixed.ToString();
            });

            AddBlankRow(CurrentLiabilities);
            CurrentLiabilities.ForEach(x =>
            {
                x.AccountType = BalanceSheetAccountType.Liability;
                x.SubCategory = SubCategry.Current.ToString();
            });

            AddBlankRow(LongTermLiabilities);
            LongTermLiabilities.ForEach(x =>
            {
                x.AccountType = BalanceSheetAccountType.Liability;
                x.SubCategory = SubCategry.LongTerm.ToString();
            });
        }

        /// <summary>
        /// Each blank row is subscribed only to OnUpdate, so editing it recomputes the totals.
        /// Blank rows with no AccountName are dropped by Save.
        /// </summary>
        private void AddBlankRow(ObservableCollection<BalanceSheetItem> collection)
        {
            for (int i = 0; i < 10; i++)
            {
                BalanceSheetItem OBalanceSheetItem = new BalanceSheetItem();
                OBalanceSheetItem.OnUpdate += BalanceSheetItem_OnUpdate;
                collection.Add(OBalanceSheetItem);
            }
        }

        /// <summary>
        /// Any change a row reports leads to a full recomputation through CalculateTotal.
        /// </summary>
        private void BalanceSheetItem_OnUpdate()
        {
            CalculateTotal();
        }

        /// <summary>
        /// A null AccountType becomes the enum's default value and a null Amount becomes 0. The
        /// date is written in DATE_FORMAT so that GetBalanceSheetEntity can parse it back.
        /// </summary>
        private BalanceSheetItem ConvertToBalanceSheetItem(BalanceSheetEntity x)
        {
            return new BalanceSheetItem()
            {
                Date = x.DateTime.ToString(CommonLib.Constant.DATE_FORMAT),
                AccountName = x.AccountName,
                AccountType = x.AccountType.GetValueOrDefault(),
                Amount = x.Amount.GetValueOrDefault(),
                Id = x.Id,
                SubCategory = x.SubCategory
            };
        }

        /// <summary>
        /// Sums the Amount of every row. A null or empty collection gives 0.
        /// </summary>
        private decimal CalculateTotal(ObservableCollection<BalanceSheetItem> items)
        {
            if (items == null)
                return 0;

            decimal mTotal = new decimal();
            foreach (BalanceSheetItem item in items)
            {
                mTotal += item.Amount;
            }

            return mTotal;
        }
        
        /// <summary>
        /// Opens a non-modal entry window preset to Asset with a fresh, event-wired row. The row
        /// reaches a section only when the window raises OnSave.
        /// </summary>
        private void AddNewAsset(object param)
        {
            if (param == null)
                return;

            BalanceSheetEntryViewModel entryViewModel = new BalanceSheetEntryViewModel();
            entryViewModel.WindowState = WindowState.Normal;
            entryViewModel.BalanceSheetItem = GetBalanceSheetItemObject();
            entryViewModel.SelectedAccountType=BalanceSheetAccountType.Asset.ToString();    
            entryViewModel.OnSave += BalanceSheetEntryViewModel_OnSave;
            entryViewModel.OnDelete += BalanceSheetEntryViewModel_OnDelete;

            // Only "CurrentAsset" and "FixedAsset" open a window. Any other parameter text builds
            // the entry view model but shows nothing.
            if (param.ToString() == "CurrentAsset")
            {
                entryViewModel.SelectedSubCategory = SubCategry.Current.ToString();
                ShowDialogue(entryViewModel, out EditItemWindow entryWindow);
            }
            else if (param.ToString() == "FixedAsset")
            {
                entryViewModel.SelectedSubCategory = SubCategry.Fixed.ToString();
                ShowDialogue(entryViewModel, out EditItemWindow entryWindow);
            }
        }

        /// <summary>
        /// The new row is wired the same way as loaded rows, so after it is saved its edits and
        /// delete requests behave like theirs.
        /// </summary>
        private BalanceSheetItem GetBalanceSheetItemObject()
        {
            BalanceSheetItem item = new BalanceSheetItem();
            item.OnDelete += BalanceSheetItem_OnDelete;
            item.OnUpdate += BalanceSheetItem_OnUpdate;
            return item;
        }

        /// <summary>
        /// Forwards a row's own delete request to DeleteRow, which asks for confirmation before
        /// removing it.
        /// </summary>
        private void BalanceSheetItem_OnDelete(BalanceSheetItem balanceSheetItem)
        {
            DeleteRow(balanceSheetItem);
        }

        /// <summary>
        /// Removes the window's row from the section that matches its type and sub category, then
        /// saves. Unlike DeleteRow, no confirmation is asked here.
        /// </summary>
        private void BalanceSheetEntryViewModel_OnDelete(BalanceSheetEntryViewModel balanceSheetEntryViewModel)
        {
            if (balanceSheetEntryViewModel.BalanceSheetItem.AccountType == BalanceSheetAccountType.Asset)
            {
                if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.Current.ToString())
                {
                    CurrentAssets.Remove(balanceSheetEntryViewModel.BalanceSheetItem);
                }
                else if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.Fixed.ToString())
                {
                    FixedAssets.Remove(balanceSheetEntryViewModel.BalanceSheetItem);
                }
            }
            if (balanceSheetEntryViewModel.BalanceSheetItem.AccountType == BalanceSheetAccountType.Liability)
            {
                if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.Current.ToString())
                {
                    CurrentLiabilities.Remove(balanceSheetEntryViewModel.BalanceSheetItem);
                }
                else if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.LongTerm.ToString())
                {
                    LongTermLiabilities.Remove(balanceSheetEntryViewModel.BalanceSheetItem);
                }
            }
            // Persists the remaining rows. This runs even when no section matched and nothing was
            // removed.
            Save("Delete");
        }

        private ICommand _mouseDoubleClickedCommand;
        /// <summary>
        /// Created on first read. Its execute predicate always returns true.
        /// </summary>
        public ICommand MouseDoubleClickedCommand
        {
            get
            {
                if (_mouseDoubleClickedCommand == null)
                {
                    _mouseDoubleClickedCommand = new RelayCommand(SelectRow, param => true);
                }
                return _mouseDoubleClickedCommand;
            }
        }

        /// <summary>
        /// Opens an entry window on the double-clicked row itself. A parameter that is null or not
        /// a BalanceSheetItem throws inside the try block, and only the stack trace is logged.
        /// </summary>
        private void SelectRow(object obj)
        {
            try
            {
                var item = (BalanceSheetItem)obj;
                BalanceSheetEntryViewModel vm = new BalanceSheetEntryViewModel();
                vm.WindowState = WindowState.Normal;
                // The window edits this same instance, so the grid row shows its changes before
                // OnSave runs.
                vm.BalanceSheetItem = item;
                vm.SelectedAccountType = item.AccountType.ToString();
                vm.OnSave += BalanceSheetEntryViewModel_OnSave;
                vm.OnDelete += BalanceSheetEntryViewModel_OnDelete;
                ShowDialogue(vm, out EditItemWindow entryWindow);
            }
            catch(Exception ex)
            {
                log.Error(ex.StackTrace);
            }

        }

        private BalanceSheetItem _selectedBody;
        public BalanceSheetItem SelectedBody
        {
            get
            {
                return _selectedBody;
            }
            set
            {
                SetProperty(ref _selectedBody, value);
            }
        }


        /// <summary>
        /// An empty Id marks a new row: it is added to a section, given a new GUID Id, and all rows
        /// are saved. A row that has an Id is moved by Update and then saved.
        /// </summary>
        private void BalanceSheetEntryViewModel_OnSave(BalanceSheetEntryViewModel balanceSheetEntryViewModel)
        {
            if (string.IsNullOrEmpty(balanceSheetEntryViewModel.BalanceSheetItem.Id))
            {
                SaveNew(balanceSheetEntryViewModel);
                // The Id is set after SaveNew, so a later OnSave from the same window takes the
                // Update path instead of adding the row a second time.
                balanceSheetEntryViewModel.BalanceSheetItem.Id = Guid.NewGuid().ToString();
                Save("Saved");
            }
            else
            {
                Update(balanceSheetEntryViewModel);
                Save("Updated");
            }
        }

        /// <summary>
        /// Adds the row to the section matching its type and sub category. If none matches, the row
        /// is not added and Save will not include it.
        /// </summary>
        private void SaveNew(BalanceSheetEntryViewModel balanceSheetEntryViewModel)
        {
            if (balanceSheetEntryViewModel.BalanceSheetItem.AccountType == BalanceSheetAccountType.Asset)
            {
                if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.Current.ToString())
                {
                    CurrentAssets.Add(balanceSheetEntryViewModel.BalanceSheetItem);
                }
                else if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.Fixed.ToString())
                {
                    FixedAssets.Add(balanceSheetEntryViewModel.BalanceSheetItem);
                }
            }

            if (balanceSheetEntryViewModel.BalanceSheetItem.AccountType == BalanceSheetAccountType.Liability)
            {
                if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.Current.ToString())
                {
                    CurrentLiabilities.Add(balanceSheetEntryViewModel.BalanceSheetItem);
                }
                else if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.LongTerm.ToString())
                {
                    LongTermLiabilities.Add(balanceSheetEntryViewModel.BalanceSheetItem);
                }
            }
        }

        /// <summary>
        /// Removes the row with the same Id from whichever section holds it, then adds the edited
        /// item at the end of the section matching its current type and sub category, so its
        /// position in the list changes.
        /// </summary>
        private void Update(BalanceSheetEntryViewModel balanceSheetEntryViewModel)
        {
            // If the type and sub category match no section, nothing is removed or added, and the
            // row keeps its old place.
            if (balanceSheetEntryViewModel.BalanceSheetItem.AccountType == BalanceSheetAccountType.Asset)
            {
                if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.Current.ToString())
                {
                    RemoveFromSections(balanceSheetEntryViewModel.BalanceSheetItem.Id);
                    CurrentAssets.Add(balanceSheetEntryViewModel.BalanceSheetItem);
                }
                else if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.Fixed.ToString())
                {
                    RemoveFromSections(balanceSheetEntryViewModel.BalanceSheetItem.Id);
                    FixedAssets.Add(balanceSheetEntryViewModel.BalanceSheetItem);
                }
            }

            if (balanceSheetEntryViewModel.BalanceSheetItem.AccountType == BalanceSheetAccountType.Liability)
            {
                if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.Current.ToString())
                {
                    RemoveFromSections(balanceSheetEntryViewModel.BalanceSheetItem.Id);
                    CurrentLiabilities.Add(balanceSheetEntryViewModel.BalanceSheetItem);
                }
                else if (balanceSheetEntryViewModel.BalanceSheetItem.SubCategory == SubCategry.LongTerm.ToString())
                {
                    RemoveFromSections(balanceSheetEntryViewModel.BalanceSheetItem.Id);
                    LongTermLiabilities.Add(balanceSheetEntryViewModel.BalanceSheetItem);
                }
            }
        }

        /// <summary>
        /// Example: if a row with Id "a" sits in CurrentAssets and the edit moves it to
        /// FixedAssets, it is removed from CurrentAssets here before Update adds it to FixedAssets.
        /// </summary>
        private void RemoveFromSections(string id)
        {
            foreach (var section in new[] { CurrentAssets, FixedAssets, CurrentLiabilities, LongTermLiabilities })
            {
                // Only the first row with this Id in each section is removed.
                var index = section.IndexOf(x => x.Id == id);
                if (index >= 0)
                    section.RemoveAt(index);
            }
        }

        /// <summary>
        /// Window.Show returns at once without waiting, so the result arrives later through the
        /// view model's OnSave and OnDelete events, not through this call.
        /// </summary>
        private void ShowDialogue(BalanceSheetEntryViewModel balanceSheetEntryViewModel, out EditItemWindow entryWindow)
        {
            entryWindow = new EditItemWindow() { DataContext = balanceSheetEntryViewModel };
            entryWindow.Show();
        }

        /// <summary>
        /// Works like AddNewAsset for liabilities, but it also ignores an empty parameter and
        /// subscribes only OnSave. The accepted parameters are "CurrentLiabilities" and
        /// "LongTermLiabilities".
        /// </summary>
        private void AddNewLiability(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
                return;

            BalanceSheetEntryViewModel entryViewModel = new BalanceSheetEntryViewModel();
            entryViewModel.WindowState = WindowState.Normal;
            entryViewModel.BalanceSheetItem = GetBalanceSheetItemObject();
            entryViewModel.OnSave += BalanceSheetEntryViewModel_OnSave;
            entryViewModel.SelectedAccountType = BalanceSheetAccountType.Liability.ToString();

            if (param.ToString() == "CurrentLiabilities")
            {
                entryViewModel.SelectedSubCategory = SubCategry.Current.ToString();
                ShowDialogue(entryViewModel, out EditItemWindow entryWindow);
            }
            else if (param.ToString() == "LongTermLiabilities")
            {
                entryViewModel.SelectedSubCategory = SubCategry.LongTerm.ToString();
                ShowDialogue(entryViewModel, out EditItemWindow entryWindow);
            }
        }

        /// <summary>
        /// Tells the screen to read the totals worked out from the others again.
        /// </summary>
        private void RefreshData()
        {
            OnPropertyChanged(nameof(TotalEquity));
            OnPropertyChanged(nameof(TotalLiabilitiesAndEquity));
        }

        /// <summary>
        /// Raises change notifications for all total and status properties, then runs
        /// CalculateTotal. CalculateTotal's setters raise changes again for any values it alters.
        /// </summary>
        private void UpdateTotals()
        {
            OnPropertyChanged(nameof(TotalAssets));
            OnPropertyChanged(nameof(TotalLiabilities));
            OnPropertyChanged(nameof(TotalEquity));
            OnPropertyChanged(nameof(TotalLiabilitiesAndEquity));
            OnPropertyChanged(nameof(BalanceStatus));
            OnPropertyChanged(nameof(BalanceStatusColor));
            CalculateTotal();
        }
    }
}
