/*
 * Searches vehicle transactions either by one vehicle number or by a date range, and shows any
 * matches in a modal ListDetailsWindow. Typing into VehicleNumberText starts an asynchronous
 * suggestion lookup that fills VehicleNumberList, and a reply that arrives after the text has
 * changed is dropped. SearchVehicleCommand prefers the picked suggestion over the typed text, and
 * SearchVehicleByDateCommand validates FromDate and ToDate first. Both paths query
 * IManageTransactions only to check that records exist. They then build a
 * VehicleTransactionsDetailsViewModel through the service provider, passing the search values as
 * extra constructor arguments.
 */
using BusinessLayer.Interface;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.ViewModel;
using Red_Inventory_Management.Views;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using CommonLib;
using EntityLayer;
using PagingControlProject;
using System;
using System.Linq;

namespace Aldavel.ViewModel.Tables.Search
{
    public class VehicleDetailsViewModel : BindableBase
    {
        private readonly IManageTransactions _manageTransactions;
        private readonly IServiceProvider _serviceProvider;

        private string? _vehicleNumber;
        private ICommand? _searchVehicleCommand;
        private ICommand? _searchVehicleByDateCommand;
        private DateTime? _fromDate;
        private DateTime? _toDate;
        private TransactionHeadListEntity? _selectedVehicle;
        private string? _vehicleNumberText;
        private Aldavel.Model.CustomList<string, string>? _selectedVehicleNumber;
        private bool _isFocusedVehicleNumber;
        private ObservableCollection<Aldavel.Model.CustomList<string, string>> _vehicleNumberList = new();
        
        /// <summary>
        /// The transactions service answers every query, and the provider supplies the remaining
        /// constructor arguments of the details view model.
        /// </summary>
        public VehicleDetailsViewModel(IManageTransactions manageTransactions, IServiceProvider serviceProvider)
        {
            _manageTransactions = manageTransactions;
            _serviceProvider = serviceProvider;
        }
        
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string VehicleNumber
        {
            get => _vehicleNumber!;
            set => SetProperty(ref _vehicleNumber, value);
        }
        /// <summary>
        /// Both commands are created lazily on first read and then reused.
        /// </summary>
        public ICommand SearchVehicleCommand
        {
            get
            {
                return _searchVehicleCommand ??= new RelayCommand(SearchByVehicleNumber);
            }
        }
        public ICommand SearchVehicleByDateCommand
        {
            get
            {
                return _searchVehicleByDateCommand ??= new RelayCommand(SearchVehicle);
            }
        }

        public DateTime? FromDate
        {
            get { return _fromDate; }
            set { SetProperty(ref _fromDate, value); }
        }

        public DateTime? ToDate
        {
            get { return _toDate; }
            set { SetProperty(ref _toDate, value); }
        }
        /// <summary>
        /// Order matters. A reversed range is rejected first, no dates at all returns silently, and
        /// both dates start the search. A single date skips every branch and falls through to the
        /// error, so From set with To empty reports that both dates are needed.
        /// </summary>
        private void SearchVehicle(object param)
        {
            var fromDate = FromDate;
            var toDate = ToDate;

            if (fromDate.HasValue && toDate.HasValue)
            {
                // Compares only the date parts, so two values on the same day pass even when From
                // is later in the day.
                if (fromDate.Value.Date > toDate.Value.Date)
                {
                    NotificationProvider.Error(Common.CommonInfo.Caption, "From Date cannot be greater than To Date.");
                    return;
                }
            }
            if (!fromDate.HasValue && !toDate.HasValue) return;
            if (fromDate.HasValue && toDate.HasValue)
            {
                SearchByDateRange(fromDate!.Value, toDate!.Value);
                return;
            }

            NotificationProvider.Error(Common.CommonInfo.Caption, "Please select both From Date and To Date.");
        }
        /// <summary>
        /// A non-blank Value of the selected suggestion wins. Otherwise the raw typed text, which
        /// may be null or untrimmed, becomes VehicleNumber and feeds GetSortData.
        /// </summary>
        private void SearchByVehicleNumber(object param)
        {
            if (!string.IsNullOrWhiteSpace(SelectedVehicleNumber?.Value))
            {
                VehicleNumber = SelectedVehicleNumber.Value;
            }
            else
            {
                VehicleNumber = VehicleNumberText;
            }

            AccountType accountType = AccountType.Both;
            SortData searchClass = GetSortData();

            // The fetched list only decides whether to continue. It is not passed on: the details
            // view model receives the number, account type and sort data.
            var vehicles = _manageTransactions.GetVehicleDetail(VehicleNumber, true, true, accountType, searchClass, false);
            if (vehicles == null || vehicles.Count == 0)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "No records found for this vehicle number.");
                return;
            }

            // Create the ViewModel with vehicle transaction data
            var vehicleTransactionsDetailsViewModel = ActivatorUtilities.CreateInstance<VehicleTransactionsDetailsViewModel>(_serviceProvider, [VehicleNumber, accountType, searchClass]);

            // ShowDialog below blocks this command until the details window is closed.
            var listDetailsWindow = new ListDetailsWindow
            {
                DataContext = vehicleTransactionsDetailsViewModel,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            CommonAldavel.TopMostWindow(listDetailsWindow);

            // Show the window as a modal dialog
            listDetailsWindow.ShowDialog();
        }
        /// <summary>
        /// Follows the same flow as the number search, but queries by date range. The details view
        /// model gets an empty vehicle number plus both dates, and ActivatorUtilities matches the
        /// given values to its constructor and resolves the other parameters from the service
        /// provider.
        /// </summary>
        private void SearchByDateRange(DateTime fromDate, DateTime toDate)
        {
            var vehicles = _manageTransactions.VehicleDetailsSearchByDateRange(fromDate, toDate);
            if (vehicles == null || vehicles.Count == 0)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "No records found for this vehicle number.");
                return;
            }
            AccountType accountType = AccountType.Both;
            // GetSortData still reads VehicleNumber, which holds whatever an earlier number search
            // left there, or null.
            SortData searchClass = GetSortData();

            // Create the ViewModel with vehicle transaction data
            var vehicleTransactionsDetailsViewModel = ActivatorUtilities.CreateInstance<VehicleTransactionsDetailsViewModel>(_serviceProvider, [String.Empty, accountType, searchClass, fromDate, toDate]);

            var listDetailsWindow = new ListDetailsWindow
            {
                DataContext = vehicleTransactionsDetailsViewModel,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            CommonAldavel.TopMostWindow(listDetailsWindow);

            // Show the window as a modal dialog
            listDetailsWindow.ShowDialog();
        }
        public TransactionHeadListEntity? SelectedVehicle
        {
            get { return _selectedVehicle; }
            set { SetProperty(ref _selectedVehicle, value); }
        }

        /// <summary>
        /// Builds the sort and filter data for the details view. The search text is the lowered
        /// vehicle number and stays null when the number is null. The range runs from
        /// FirstTransactionDate, or the default DateTime when that is unset, to the current time.
        /// </summary>
        private SortData GetSortData()
        {
            return new SortData("Name", ListSortDirection.Ascending, "")
            {
                SearchText = VehicleNumber?.ToLower() ?? VehicleNumber,
                FromDate = Common.CommonInfo.FirstTransactionDate ?? new DateTime(),
                ToDate = DateTime.Now,
                ColumnName = "Receivable",
                InvoiceType = InvoiceType.All,
                PeopleType = PeopleType.All
            };
        }

        /// <summary>
        /// The suggestion lookup starts only when the text actually changes. Its task is discarded,
        /// so the setter returns at once.
        /// </summary>
        public string? VehicleNumberText
        {
            get => _vehicleNumberText;
            set
            {
                if (_vehicleNumberText != value)
                {
                    SetProperty(ref _vehicleNumberText, value);
                    _ = FillVehicleNumberList(value);
                }
            }
        }
        
        public ObservableCollection<Aldavel.Model.CustomList<string, string>> VehicleNumberList
        {
            get => _vehicleNumberList;
            set => SetProperty(ref _vehicleNumberList, value);
        }
        public Aldavel.Model.CustomList<string, string>? SelectedVehicleNumber
        {
            get => _selectedVehicleNumber;
            set => SetProperty(ref _selectedVehicleNumber, value);
        }
        public bool IsFocusedVehicleNumber
        {
            get => _isFocusedVehicleNumber;
            set => SetProperty(ref _isFocusedVehicleNumber, value);
        }
        private async Task FillVehicleNumberList(string searchText = "")
        {
            searchText = searchText?.Trim() ?? string.Empty;

            // Blank or whitespace text clears the suggestions without querying.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                VehicleNumberList = new ObservableCollection<Aldavel.Model.CustomList<string, string>>();
                return;
            }

            // Keeps the trimmed text so the reply can be matched against the box's text once the
            // await completes.
            var searchSnapshot = searchText;

            var vehicleList = await _manageTransactions.ListVehicleNumbersAsync(searchText, 0, 10, new SortData());
            
            // Ignore stale result if user typed something else before completion.
            if (!string.Equals(searchSnapshot, _vehicleNumberText?.Trim() ?? string.Empty, StringComparison.Ordinal))
            {
                return;
            }

            // Drops entries without a vehicle number and collapses repeats to their first
            // occurrence. For example, replies AB1, AB1 and a blank give a single suggestion, AB1.
            var result = new ObservableCollection<Aldavel.Model.CustomList<string, string>>(
                vehicleList
                .Where(vehicle => !string.IsNullOrWhiteSpace(vehicle.Head?.VehicleNumber))
                .Select(vehicle => new Aldavel.Model.CustomList<string, string>
                {
                    DisplayName = vehicle.Head.VehicleNumber,
                    Value = vehicle.Head.VehicleNumber
                })
                .GroupBy(vehicle => vehicle.Value)
                .Select(group => group.First())
            );

            // Update UI safely
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The assignment goes through the application dispatcher, so the bound collection
                // is replaced on the UI thread.
                VehicleNumberList = result;
            });
        }
    }
}
