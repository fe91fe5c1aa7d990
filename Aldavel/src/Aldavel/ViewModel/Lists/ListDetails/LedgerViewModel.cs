/*
 * Backs a ledger lookup screen: typing in PartyText refreshes PartyList with matching partners,
 * and LoadLedgerCommand resolves the chosen or typed party and opens a modal details window for
 * it. The date range, people type, account type and payment mode set here are folded into the
 * SortData and AccountType handed to that window's PartnerTransactionsDetailsViewModel. Partner
 * lookups go through _managePartner, and the service provider builds the details view model.
 */
using Autofac;
using Common;
using CommonLib;
using GSTRAPI;
using log4net;
using Microsoft.VisualBasic;
using PagingControlProject;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aldavel.Model;
using BusinessLayer.Interface;
using Red_Inventory_Management.Model;
using System.Windows.Media.Animation;
using EntityLayer;
using BusinessLayer;
using Aldavel.Model.ViewModelBase;
using Microsoft.Extensions.DependencyInjection;
using System.Windows.Controls;
using System.Reflection;
using Razorpay.Api;
using static iTextSharp.text.pdf.AcroFields;
using QuaraLix;

namespace Aldavel.ViewModel.Lists.ListDetails
{
    public class LedgerViewModel : BindableBase
    {
        #region Constructor
        public LedgerViewModel(bool isFocusPartyName, IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions, IManageLogin manageLogin, IManageTransactionSetting manageTransactionSetting, IManageBatchNumbers manageBatchNumbers, IServiceProvider serviceProvider)
        {
            IsFocusedPartyName = isFocusPartyName;
            _managePartner = managePartner;
            _manageCompanyInformation = manageCompanyInformation;
            _manageProducts = manageProducts;
            _manageTransactions = manageTransactions;
            _manageLogin = manageLogin;
            _manageTransactionSetting = manageTransactionSetting;
            // FillPartyList needs only _managePartner, which is already set; the call is not
            // awaited, so the constructor returns before the first list arrives, and _partyText is
            // still null here, which GetSortData turns into an empty search.
            FillPartyList();
            _manageLogin = manageLogin;
            _manageTransactionSetting = manageTransactionSetting;
            _manageBatchNumbers = manageBatchNumbers;
            _serviceProvider = serviceProvider;

        }
        #endregion

        #region Variables
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The initial range runs from CommonInfo.FirstTransactionDate, parsed by
        /// Convert.ToDateTime when the instance is created, up to the moment of creation.
        /// </summary>
        public DateTime _fromDate = Convert.ToDateTime(CommonInfo.FirstTransactionDate);
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            {
                SetProperty(ref _fromDate, value);
            }
        }

        public DateTime _toDate = DateTime.Now;
        public DateTime ToDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                SetProperty(ref _toDate, value);
            }
        }
        private PeopleType _peopleType;

        public PeopleType PeopleType
        {
            get { return _peopleType; }
            // Unlike the other properties, this setter raises no change notification; the value is
            // read by both sort-data builders and passed to the details view model.
            set { _peopleType = value; }
        }

        public string SelectedLedger { get; set; }
        public decimal TotalDebit { get; set; }
        public decimal TotalCredit { get; set; }
        public decimal ClosingBalance { get; set; }

        public ICommand _loadLedgerCommand;
        /// <summary>
        /// Created on first read and reused afterwards; if creation throws, the error is logged and
        /// the binding gets null.
        /// </summary>
        public ICommand LoadLedgerCommand
        {
            get
            {
                try
                {
                    if (_loadLedgerCommand == null)
                    {

                        _loadLedgerCommand = new RelayCommand(LoadLedger);
                    }

                    return _loadLedgerCommand;
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                    return null;
                }
            }
        }



        public CustomList<string, string> _selectedParty;
        public CustomList<string, string> SelectedParty
        {
            get
            {
                return _selectedParty;
            }
            set
            {
                SetProperty(ref _selectedParty, value);
            }
        }
        public string _partyText;
        public string PartyText
        {
            get
            {
                return _partyText;
            }
            set
            {
                // Each change starts a new search without awaiting it; PartyList is replaced
                // whenever that search finishes.
                SetProperty(ref _partyText, value);
                FillPartyList(_partyText);
            }
        }

        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private IManageTransactionSetting _manageTransactionSetting;
        private IManageBatchNumbers _manageBatchNumbers;
        private IServiceProvider _serviceProvider;

        private string _selAccountType = CommonLib.AccountType.GST.ToString();
        public ObservableCollection<CustomList<string, string>> _partyList;
        /// <summary>
        /// The searchText argument goes into SortData.SearchText while ListPartners receives
        /// _partyText itself; results are mapped to name/id pairs and swapped in as a whole new
        /// collection through SetProperty.
        /// </summary>
        private async Task FillPartyList(string searchText = "")
        {
            var sortData = GetSortData();
            sortData.SearchText = searchText;
            var itemSource = await _managePartner.ListPartners(_partyText, 0, 10, sortData);
            var items = new ObservableCollection<CustomList<string, string>>();
            foreach (var item in itemSource)
            {
                items.Add(new CustomList<string, string> { DisplayName = item.Name, Value = item.Id });
            }
            PartyList = items;
        }
        public ObservableCollection<CustomList<string, string>> PartyList
        {
            get { return _partyList; }
            set
            {
                SetProperty(ref _partyList, value);
            }
        }
        private SortData GetSortData()
        {
            // Normalises a null search text to an empty string in the field itself, not only in
            // the returned SortData.
            _partyText = _partyText == null ? "" : _partyText;
            return new SortData("Name", ListSortDirection.Ascending, _partyText)
            {
                PeopleType = _peopleType,
            };
        }
        private void LoadLedger(object param)
        {
            // When nothing usable is selected, falls back to the first partner whose name matches
            // the typed text; the match is stored in the field directly, so no SelectedParty
            // change is raised.
            if (_selectedParty == null || string.IsNullOrEmpty(_selectedParty.Value))
            {
                var partyDetailModel = _managePartner.GetPartyByName(_partyText)?.FirstOrDefault();
                if (partyDetailModel != null && partyDetailModel.Id != null)
                {
                    _selectedParty = new CustomList<string, string> { DisplayName = partyDetailModel.Name, Value = partyDetailModel.Id };
                }

            }

            // Without a selection or a name match, an error notification is shown and no window
            // opens.
            if (_selectedParty == null)
            {
                Red_Inventory_Management.Notifications.NotificationProvider.Error(CommonInfo.Caption, "No Party Selected.");
                return;
            }

            Details(_selectedParty.Value);
        }
        public string SelAccountType
        {
            get
            {
                return _selAccountType;
            }
            set
            {
                SetProperty(ref _selAccountType, value);
            }
        }
        /// <summary>
        /// An empty SelAccountType falls back by role: RoleEnum.User gets GST and every other role
        /// gets Both. Otherwise the text must be an AccountType name, since Enum.Parse throws on
        /// anything else.
        /// </summary>
        private AccountType GetAccountType()
        {
            AccountType accType;
            if (!string.IsNullOrEmpty(_selAccountType))
                accType = (AccountType)Enum.Parse(typeof(AccountType), _selAccountType);
            else
            {
                if (CommonInfo.UserRole == RoleEnum.User)
                {
                    accType = AccountType.GST;
                }
                else
                {
                    accType = AccountType.Both;
                }
            }

            return accType;
        }
        private void Details(string partyId)
        {
            AccountType accTyp = GetAccountType();
            // ActivatorUtilities takes partyId, the two true flags, the receivable SortData, the
            // account type and the people type as explicit constructor arguments and resolves any
            // remaining parameters from _serviceProvider.
            var instance = ActivatorUtilities.CreateInstance<Red_Inventory_Management.ViewModel.PartnerTransactionsDetailsViewModel>(_serviceProvider, partyId, true, true, GetSortDataForReceivable(), accTyp, _peopleType);
            var partnerTransactionDetailsWindow = new Red_Inventory_Management.Views.ListDetailsWindow
            {
                DataContext = instance,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            CommonAldavel.TopMostWindow(partnerTransactionDetailsWindow);
            // ShowDialog blocks until the details window closes, so LoadLedger does not return
            // before then.
            partnerTransactionDetailsWindow.ShowDialog();
        }

        /// <summary>
        /// Defaults to InvoiceType.All; GetSortDataForReceivable turns it into the invoice-type
        /// filter.
        /// </summary>
        private string _selPaymentMode = InvoiceType.All.ToString();
        public string SelPaymentMode
        {
            get
            {
                return _selPaymentMode;
            }
            set
            {
                SetProperty(ref _selPaymentMode, value);
            }
        }
        public bool _isFocusedPartyName;
        public bool IsFocusedPartyName
        {
            get
            {
                return _isFocusedPartyName;
            }
            set
            {
                SetProperty(ref _isFocusedPartyName, value);

            }
        }

        /// <summary>
        /// Builds the filter for the details window from the lowercased party text as search, the
        /// FromDate to ToDate range and the Receivable column.
        /// </summary>
        private SortData GetSortDataForReceivable()
        {
            var sortData = new SortData("Name", ListSortDirection.Ascending, string.Empty)
            {
                SearchText = _partyText != null ? _partyText.ToLower() : _partyText,
                FromDate = _fromDate,
                ToDate = _toDate,
                ColumnName = "Receivable"
            };
            object invType;
            // A value that is not an InvoiceType name, such as an empty string, leaves the
            // invoice-type filter null.
            if (Enum.TryParse(typeof(InvoiceType), _selPaymentMode, true, out invType))
            {
                sortData.InvoiceType = (InvoiceType)Enum.Parse(typeof(InvoiceType), _selPaymentMode);
            }
            else
            {
                sortData.InvoiceType = null;
            }
            // Employees are restricted to payment transactions; for other people types
            // TransactionType keeps whatever SortData starts with.
            if (_peopleType == PeopleType.Employee)
            {
                sortData.TransactionType = TransactionType.Payment;
            }
            sortData.PeopleType = _peopleType;

            return sortData;
        }
        #endregion
    }
}
