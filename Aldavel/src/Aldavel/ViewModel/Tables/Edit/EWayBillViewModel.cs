/*
 * Generates, prints and cancels the e-way bill for the sale, delivery challan or purchase held in
 * Item. The constructor copies the store's details from CommonInfo and the partner's details into
 * bindable properties. Save runs GenerateEwayBill, which goes through these steps: it checks the
 * edition limits, builds a request model with GetEWayBillModelForSale or
 * GetEWayBillModelForPurchase, validates the model (including live HSN lookups) and posts it
 * through EWayBillUsingMaster. It then writes the returned number and dates into Item.Head and
 * stores the head with AddOrModifyTransaction. Printing and cancelling read
 * Item.Head.EWayBillNumber or the _eWayBillNumber field, so they can only act once a number is
 * stored. A second path through IManageEWayBillAPI offers async generate, print and cancel
 * commands, while the EWayBillUsingMaster paths block on Task.Result.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using DataLayer;
using DevExpress.Mvvm;
using EntityLayer;
using Aldavel.GenerateHtml;
using GSTRAPI;
using GSTRAPI.EWayBill;
using GSTRAPI.GSTIN;
using GSTRAPI.Interface;
using GSTRAPI.Models;
using log4net;
using Newtonsoft.Json;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aldavel.Model;
using Aldavel.Model.Command;
using Aldavel.Service;
using Aldavel.ViewModel.CommonControls;
using Microsoft.Extensions.DependencyInjection;

namespace Aldavel.ViewModel.Tables.Edit
{
    /// <summary>
    /// Edit model over one TransactionHeadListEntity. The request builders read TransactionBody,
    /// TotalValue, TotalInVoiceValue, OtherChargeValue and CESS directly, so the caller must fill
    /// them before Save or a print; a null TransactionBody throws in GetItemList.
    /// </summary>
    public class EWayBillViewModel : EditItemModel<TransactionHeadListEntity>
    {
        /// <summary>
        /// Cache of HSN lookups keyed by the code text. A valid code maps to its trimmed
        /// description and a rejected code maps to the translated error. The cache lives as long as
        /// this view model, so each code is sent to the HSN service at most once per window.
        /// </summary>
        private Dictionary<string, string> _hsnDescriptions = new Dictionary<string, string>();
        /// <summary>
        /// Codes the HSN service rejected. GetInvalidHSN checks this set on cache hits, so a
        /// rejected code is reported on every later Save without a new request.
        /// </summary>
        private HashSet<string> _invalidHsnCodes = new HashSet<string>();
        private IFileConfigGst _fileConfigGst;
        private IFileConfig _fileConfig;
        private ICommonFuncDI _commonFuncDI;
        private IManageTransactions _manageTransactions;
        private IManageTransactionSetting _manageTransactionSetting;
        private IGSTR1OfflineJsonService _gstr1OfflineJsonService;
        private IManagePartners _managePartner;
        private IServiceProvider _serviceProvider;
        private IManageEWayBillAPI _manageEWayBillAPI;
        private IWaitService _waitService;

        /// <summary>
        /// Read only by Close. When true, closing first asks the user to confirm leaving without
        /// saving.
        /// </summary>
        private bool _isEdited;
        /// <summary>
        /// Backing field for EWayBillNumber. Both cancel paths read this field rather than
        /// Item.Head.EWayBillNumber, so it must be updated together with the head after every
        /// generate or cancel.
        /// </summary>
        private string _eWayBillNumber;
        private string _companyName;
        private string _companyGST;
        private string _companyState;
        private string _companyPinCode;
        private string _customerName;
        private string _customerGST;
        private string _customerState;
        private string _customerPinCode;
        private string _transporterId;
        private string _vehicleNumber;
        private TransactionHeadEntity _transactionHeadEntity;
        private List<TransactionBodyListEntity> _transactionBodyEntity;
        private string _transportDocumentNumber;
        private string _distance;
        private ICommand _shippedCommand;
        /// <summary>
        /// Set only by DoShipped. GenerateEWayBill uses it to decide whether to keep the transport
        /// fields, and passes it on to the ewaybill call. It is separate from IsShippedBySelf,
        /// which the constructor sets for display. A window opened on an existing bill therefore
        /// starts with this flag false until the user picks a shipping option.
        /// </summary>
        private bool _shippedBySelf;
        private ICommand _cancelEWayBillCommand;
        private ICommand _eWayBillAPICommand;
        private Visibility _showEWayBillAPIOptions;
        private ICommand _printAPICommand;
        private ICommand _cancelAPICommand;
        private bool _isShippedByTransporter;
        private bool _isShippedBySelf;
        /// <summary>
        /// Shared by both request builders and by EWayBillValidation. Changing it changes the
        /// docDate that is produced and the exact format the check parses, together.
        /// </summary>
        private const string EWAY_BILL_DATE_FORMAT = "dd/MM/yyyy";
        private readonly IExpire _expire;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only the store and partner details are loaded for every transaction. For a head that
        /// already carries a bill number, the stored transporter, number, vehicle and shipped-by
        /// choice are loaded as well. With no partner the customer fields stay null, and
        /// EWayBillValidation later reports this as a missing pincode.
        /// </summary>
        public EWayBillViewModel(TransactionHeadListEntity item, bool newRecord, string itemName, TransactionType transactionType, ICommonFuncDI commonFuncDI, IFileConfigGst fileConfigGst, IFileConfig fileConfig, IManageTransactions manageTransactions, IGSTR1OfflineJsonService gstr1OfflineJsonService, IManagePartners managePartner, IServiceProvider serviceProvider, IManageTransactionSetting manageTransactionSetting, IManageEWayBillAPI manageEWayBillAPI, IWaitService waitService) : base(item, newRecord, itemName, transactionType, commonFuncDI)
        {
            _fileConfigGst = fileConfigGst;
            _commonFuncDI = commonFuncDI;
            _fileConfig = fileConfig;
            _manageTransactions = manageTransactions;
            _gstr1OfflineJsonService = gstr1OfflineJsonService;
            _serviceProvider = serviceProvider;
            _manageTransactionSetting = manageTransactionSetting;
            _manageEWayBillAPI = manageEWayBillAPI;

            var partnerItem = Item.Partner;

            {
                CompanyName = CommonInfo.StoreName;
                CompanyGST = CommonInfo.GstNumber;
                CompanyState = CommonFunc.GetStateNameByValue(CommonInfo.StoreStateCode);
                CompanyPinCode = CommonInfo.StorePincode;

                if (partnerItem != null)
                {
                    CustomerName = partnerItem.Name;
                    CustomerGST = partnerItem.GSTNumber;
                    CustomerState = partnerItem.State;
                    CustomerPinCode = partnerItem.Pincode;
                }

                // IsEdit is true when the head has no bill number yet, so this branch runs only
                // for a bill that was already generated.
                if (!IsEdit(item))
                {
                    TransporterId = item.Head.TransporterId;
                    EWayBillNumber = item.Head.EWayBillNumber;
                    // A ValidUpto left at its default value selects shipped by transporter, and
                    // any stored value selects shipped by self. The two flags always come out
                    // opposite here.
                    IsShippedByTransporter = item.Head.ValidUpto.GetValueOrDefault() == default ? true : false;
                    IsShippedBySelf = item.Head.ValidUpto.GetValueOrDefault() == default ? false : true;
                    VehicleNumber = Item.Head.VehicleNumber;
                }
                else
                {
                    IsShippedByTransporter = true;
                }
            }
            _waitService = waitService;
            _managePartner = managePartner;
        }

        /// <summary>
        /// Returns true when the head's e-way bill number is null or empty, that is, while a new
        /// bill can still be generated.
        /// </summary>
        private bool IsEdit(TransactionHeadListEntity item)
        {
            return string.IsNullOrEmpty(item.Head.EWayBillNumber);
        }

        public decimal CESS { get; set; }
        public decimal TotalDiscount { get; set; }
        public IEnumerable<BindableTransactionBodyListEntity> TransactionBody { get; set; }

        /// <summary>
        /// With _isEdited set, asks Yes/No and keeps the window open (returns false) unless Yes is
        /// chosen. Without it, the window closes at once.
        /// </summary>
        protected override bool Close(object parameter)
        {
            if (_isEdited)
            {
                if (MessageBox.Show("Exit Without Save?", CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    return CloseFinally(parameter);
                }
            }
            else
            {
                return CloseFinally(parameter);
            }
            return false;
        }

        /// <summary>
        /// A Window parameter is closed directly, and a null parameter sets CloseWindowFlag
        /// instead. Any other object is neither closed nor flagged, yet true is still returned.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is Window)
                {
                    ((Window)parameter).Close();
                }
            }
            else
            {
                CloseWindowFlag = true;
            }
            return true;
        }

        public string EWayBillNumber
        {
            get { return _eWayBillNumber; }
            set { SetProperty(ref _eWayBillNumber, value); }
        }

        public string CompanyName
        {
            get { return _companyName; }
            set { SetProperty(ref _companyName, value); }
        }

        public string CompanyGST
        {
            get { return _companyGST; }
            set { SetProperty(ref _companyGST, value); }
        }

        public string CompanyState
        {
            get { return _companyState; }
            set { SetProperty(ref _companyState, value); }
        }

        public string CompanyPinCode
        {
            get { return _companyPinCode; }
            set { SetProperty(ref _companyPinCode, value); }
        }

        public string CustomerName
        {
            get { return _customerName; }
            set { SetProperty(ref _customerName, value); }
        }

        public string CustomerGST
        {
            get { return _customerGST; }
            set { SetProperty(ref _customerGST, value); }
        }

        public string CustomerState
        {
            get { return _customerState; }
            set { SetProperty(ref _customerState, value); }
        }

        public string CustomerPinCode
        {
            get { return _customerPinCode; }
            set { SetProperty(ref _customerPinCode, value); }
        }

        public string TransporterId
        {
            get { return _transporterId; }
            set { SetProperty(ref _transporterId, value); }
        }

        /// <summary>
        /// The getter formats the value on every read, and it may show a Yes/No message box each
        /// time the binding reads an invalid number. The getter stores the formatted value back
        /// into the field.
        /// </summary>
        public string VehicleNumber
        {
            get
            {
                // Because the result replaces _vehicleNumber, declining the conversion keeps the
                // raw text and the prompt returns on the next read. Accepting stores the corrected
                // text, which stops the prompt if that text now matches the pattern.
                var vehicleNumber = FormatVehicleNumber(_vehicleNumber);
                _vehicleNumber = vehicleNumber;
                return vehicleNumber;
            }
            // The setter does no formatting. It raises the change notification, and the binding's
            // next read runs the getter, which is where any prompt appears.
            set { SetProperty(ref _vehicleNumber, value); }
        }

        public TransactionHeadEntity TransactionHeadEntity
        {
            get { return _transactionHeadEntity; }
            set { SetProperty(ref _transactionHeadEntity, value); }
        }

        public List<TransactionBodyListEntity> TransactionBodyEntity
        {
            get { return _transactionBodyEntity; }
            set { SetProperty(ref _transactionBodyEntity, value); }
        }

        public string TransportDocumentNumber
        {
            get { return _transportDocumentNumber; }
            set { SetProperty(ref _transportDocumentNumber, value); }
        }

        public string Distance
        {
            get { return _distance; }
            set
            {
                // The value is stored even when it is not a valid decimal. The notification is
                // only a warning, and the builders send _distance as typed whenever it is
                // non-empty.
                SetProperty(ref _distance, value);
                decimal val;
                if (!_distance.IsValidDecimal(out val))
                {
                    NotificationProvider.Error(CommonInfo.Caption, "Please put correct value for distance");
                }
            }
        }

        public ICommand ShippedCommand
        {
            get
            {
                // Created on first read and reused afterwards, unlike EWayBillAPICommand,
                // PrintAPICommand and CancelAPICommand.
                if (_shippedCommand == null)
                {
                    _shippedCommand = new RelayCommand(DoShipped);
                }
                return _shippedCommand;
            }
            set { SetProperty(ref _shippedCommand, value); }
        }

        /// <summary>
        /// The parameter's text selects the mode. "Shipped By Self" sets TransporterId to the store
        /// GSTIN on a sale, or to the partner's GSTIN for any other type; any other text clears it.
        /// A null parameter throws at ToString.
        /// </summary>
        private void DoShipped(object obj)
        {
            if (obj.ToString() == "Shipped By Self")
            {
                if (Item.Head.TransactionType == TransactionType.Sale)
                {
                    TransporterId = CommonInfo.GstNumber;
                }
                else
                {
                    TransporterId = Item.Partner.GSTNumber;
                }
                // This flag, not the bound IsShippedBySelf, controls whether vehicle and transport
                // document fields reach the request.
                _shippedBySelf = true;
            }
            else
            {
                TransporterId = "";
                _shippedBySelf = false;
            }
        }

        /// <summary>
        /// Refuses a cancelled or ungenerated bill, then reads the bill back with GetEwayBillBy,
        /// blocking on Result. It fills the name fields the template needs and renders the
        /// "EWayBillTemplates"/"sample1" HTML through GenerateHtml before handing the result to
        /// PrintHelpPage.
        /// </summary>
        public void PrintEWayBill(object param)
        {
            if (Item.Head.IsCancelledEWayBill == true)
            {
                NotificationProvider.Error("Print Error", "EWay Bill already cancelled Can't print.");
                return;
            }

            if (string.IsNullOrEmpty(Item.Head.EWayBillNumber))
            {
                NotificationProvider.Error("Print Error", "EWay Bill is not generated yet.Can't print.");
                return;
            }

            // Sets the busy state before the blocking portal call.
            UiServices.SetBusyState();

            var generateHtml = new GenerateHtml(_commonFuncDI, _manageTransactions, _managePartner,_manageTransactionSetting)
            {
                TransactionBody = CommonFunc.ConvertListToObservableCollection(TransactionBody),
                Item = Item,
                SelectedPartner = Item.Partner,
                TransactionType = Item.Head.TransactionType
            };

            var fileConfigGSt = new FileConfigGst();
            var authenticationAPIMaster = new AuthenticationAPIMaster(fileConfigGSt, _fileConfig);
            var eWayBillUsingMaster = new EWayBillUsingMaster(fileConfigGSt, authenticationAPIMaster);
            var response = eWayBillUsingMaster.GetEwayBillBy(Item.Head.EWayBillNumber).Result;

            // Only "O" is shown as Outward. Any other code, null included, is shown as Inward.
            string supplyTypeDescription = response.Data.supplyType == "O" ? "Outward" : "Inward";

            int subSupplyTypeNumber;
            // A non-numeric subSupplyType leaves 0, and 0 is cast to SubSupplyType anyway, so the
            // printed text then depends on how that enum describes 0.
            int.TryParse(response.Data.subSupplyType, out subSupplyTypeNumber);
            string subSupplyTypeDescription = ((SubSupplyType)subSupplyTypeNumber).GetEnumDescription();

            response.Data.supplyTypeName = supplyTypeDescription;
            response.Data.subSupplyTypeName = subSupplyTypeDescription;
            response.Data.transactionTypeName = ((TransactionTypeEWayBill)response.Data.transactionType).GetEnumDescription();

            if (response.Data.VehiclListDetails != null && response.Data.VehiclListDetails.Count > 0)
            {
                int transMode;
                // Only the first vehicle row gets names. A non-numeric transMode becomes 0 before
                // the cast to TransMode.
                int.TryParse(response.Data.VehiclListDetails.FirstOrDefault().transMode, out transMode);
                response.Data.VehiclListDetails.FirstOrDefault().transModeName = ((TransMode)transMode).ToString();

                int stateCode = response.Data.VehiclListDetails.FirstOrDefault().fromState;
                // The numeric state code is padded to two characters before the name lookup, e.g.
                // fromState 7 becomes "07".
                string stateName = CommonFunc.GetStateNameByValue(stateCode.ToString().PadLeft(2, '0'));
                response.Data.VehiclListDetails.FirstOrDefault().fromStateName = stateName;
            }
            else
            {
                // With no vehicle rows, one empty VehicleDetail is added. The FirstOrDefault calls
                // below then never return null, and the template always receives a detail object.
                response.Data.VehiclListDetails = new List<VehicleDetail>(new VehicleDetail[] { new VehicleDetail() });
                response.Data.VehiclListDetails.FirstOrDefault().transModeName = "";
            }


            var qrCode = "";
            try
            {
                // The QR text is the bill number, the store GSTIN and the bill date joined by
                // slashes. Any failure is swallowed, and printing continues with an empty image
                // path.
                qrCode = _commonFuncDI.GenerateQRCode(Item.Head.EWayBillNumber + "/" + CommonInfo.GstNumber + "/" + Item.Head.EwayBillDate);
            }
            catch (Exception)
            {
            }
            // Derived only from the bill number; see GetPortal.
            response.Data.Portal = GetPortal(Item.Head.EWayBillNumber);
            response.Data.QRCodeImagePath = qrCode;
            // Builds one comma-joined line of "hsn - name" pairs, e.g. two items 1001 and 3004
            // give "1001 - Rice,3004 - Tablets".
            response.Data.HSNCodeList = string.Join(',', response.Data.ItemList.Select(x => x.hsnCode + " - " + x.productName).ToList());

            var html = generateHtml.GetHtml<DataInfoGetEWayBillResponse, VehicleDetail>(response.Data, response.Data.VehiclListDetails.FirstOrDefault(), "EWayBillTemplates", "sample1");
            _commonFuncDI.PrintHelpPage(html);
        }

        /// <summary>
        /// Looks only at the third character of the number. The digits 1 to 7 give "1", and 8 or 9
        /// give "2". A 0 or a non-digit (TryParse leaves 0) gives "". Example: "141234567890" has
        /// '1' third, so the result is "1". A number shorter than three characters throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string GetPortal(string eWayBillNumber)
        {
            int val;
            int.TryParse(eWayBillNumber.ToCharArray()[2].ToString(), out val);
            if (val >= 1 && val <= 7)
            {
                return "1";
            }
            else if (val >= 8 && val <= 9)
            {
                return "2";
            }
            else
            {
                return "";
            }
        }

        protected override bool OpenSetting(object parameter)
        {
            // No settings exist for this window, so the action just reports success.
            return true;
        }

        public ICommand CancelEWayBillCommand
        {
            get
            {
                if (_cancelEWayBillCommand == null)
                {
                    _cancelEWayBillCommand = new RelayCommand(CancelEWayBill);
                }
                return _cancelEWayBillCommand;
            }
            set { SetProperty(ref _cancelEWayBillCommand, value); }
        }

        public DevExpress.Mvvm.IAsyncCommand LoadDataCommand { get; }

        /// <summary>
        /// A new AsyncRelayCommand is built on every read and stored in the field, so a value
        /// assigned through the setter is replaced at the next get.
        /// </summary>
        public ICommand EWayBillAPICommand
        {
            get
            {
                _eWayBillAPICommand = new AsyncRelayCommand(GenerateEWayBillAPI);
                return _eWayBillAPICommand;
            }
            set
            {
                SetProperty(ref _eWayBillAPICommand, value);
            }
        }

        public Visibility ShowEWayBillAPIOptions
        {
            get
            {
                // Evaluated on every read with File.Exists and raises no change notification. A
                // Debug.txt created while the window is open takes effect only when the binding
                // reads the property again.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Debug.txt"))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public ICommand PrintAPICommand
        {
            get
            {
                // Like EWayBillAPICommand, a fresh command is created on each read. There is no
                // setter.
                _printAPICommand = new AsyncRelayCommand(PrintAPI);
                return _printAPICommand;
            }
        }

        public ICommand CancelAPICommand
        {
            get
            {
                _cancelAPICommand = new AsyncRelayCommand(CancelByAPI);
                return _cancelAPICommand;
            }
        }

        /// <summary>
        /// Cancels through IManageEWayBillAPI using _eWayBillNumber. A non-null result clears the
        /// number, marks the head cancelled and stores the parsed cancel time; a null result only
        /// shows a notice. This path checks neither the cancelled flag nor an empty number first,
        /// and calls AddOrModifyTransaction nowhere in its own body.
        /// </summary>
        private async Task CancelByAPI(object arg)
        {
            _waitService.Show();

            var result = await _manageEWayBillAPI.CancellEWayBill(_eWayBillNumber, Item.Head.Id);

            if (result != null)
            {
                Item.Head.EWayBillNumber = "";
                Item.Head.IsCancelledEWayBill = true;
                DateTime cancelDateTime;
                // The format uses a 12-hour clock with an AM/PM marker. The TryParseExact result
                // is ignored, so text in any other shape stores DateTime.MinValue.
                DateTime.TryParseExact(result.CancelEwayBillDate, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out cancelDateTime);
                Item.Head.CancelEwayBillDate = cancelDateTime;
                // This message reads _eWayBillNumber before EWayBillNumber is cleared on the next
                // line, which is why it still shows the cancelled number.
                NotificationProvider.Info(CommonInfo.Caption,"EWayBill (" + _eWayBillNumber + ") Cancelled Successfully.");
                EWayBillNumber = "";
            }
            else
            {
                NotificationProvider.Info(CommonInfo.Caption,"EWayBill (" + _eWayBillNumber + ") Not Cancelled due to some issue.");
            }
            _waitService.Close();
        }

        /// <summary>
        /// Fetches the bill as PDF bytes and writes them to the temp folder under the bill number,
        /// replacing any earlier file with that name, then prints it. A null result shows nothing.
        /// </summary>
        private async Task PrintAPI(object arg)
        {
            _waitService.Show();

            var result = await _manageEWayBillAPI.PrintEWayBill(Item.Head.EWayBillNumber, Item.Head.Id);
            if (result != null)
            {
                var tempPath = _commonFuncDI.GetTempPath() + "//" + Item.Head.EWayBillNumber + ".pdf";
                File.WriteAllBytes(tempPath, result);
                _commonFuncDI.PrintHelpPage(tempPath);
            }

            _waitService.Close();
        }

        /// <summary>
        /// Sends Item.Head with the raw rows of every named product line. The returned number,
        /// dates and transporter are copied into the head before ErrorMessage is checked; the
        /// message only decides which notification appears.
        /// </summary>
        private async Task GenerateEWayBillAPI(object arg)
        {
            UiServices.SetBusyState();
            _waitService.Show();
            List<TransactionBodyListEntity> itemList = new List<TransactionBodyListEntity>();
            // Rows with an empty ProductName are skipped. GetItemList and the HSN check in
            // EWayBillValidation use the same filter, so all three see the same rows.
            var transactionBody = TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName)).ToList();
            foreach (var item in transactionBody)
            {
                itemList.Add(item.Item);
            }
            // Uses the backing fields rather than the properties, so the VehicleNumber getter and
            // its prompt are not triggered here.
            Item.Head.TransporterId = _transporterId;
            Item.Head.VehicleNumber = _vehicleNumber;
            var result = await _manageEWayBillAPI.GenerateEWayBill(Item.Head, itemList);
            Item.Head.VehicleNumber = _vehicleNumber;
            Item.Head.EWayBillNumber = result.EWayBillNumber;
            Item.Head.EwayBillDate = result.EwayBillDate;
            Item.Head.ValidUpto = result.ValidUpto;
            Item.Head.TransporterId = _transporterId;
            Item.Head.IsCancelledEWayBill = false;
            Item.Head.CancelEwayBillDate = null;
            EWayBillNumber = result.EWayBillNumber;
            if (string.IsNullOrEmpty(result.ErrorMessage))
            {
                NotificationProvider.Info(CommonInfo.Caption,"eWay bill generated successfully->" + result.EWayBillNumber);
            }
            else
            {
                NotificationProvider.Error(CommonInfo.Caption,"eWay bill not generated->" + result.ErrorMessage);
            }
            _waitService.Close();
        }

        /// <summary>
        /// Null or empty input and valid numbers come back unchanged. An invalid number asks the
        /// user and returns either the corrected form or the original text.
        /// </summary>
        private string FormatVehicleNumber(string vehileNumber)
        {
            if (string.IsNullOrEmpty(vehileNumber))
            {
                return vehileNumber;
            }
            string vehicleNo = vehileNumber;
            if (!IsValidVehicleNumber(vehileNumber))
            {
                if (MessageBox.Show("Vehicle number is not valid, Do you want to conver to vaild vehicle number", CommonInfo.Caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    return FormatVehicleNumberCorrectly(vehicleNo);
                }
                else
                {
                    return vehileNumber;
                }
            }
            else
            {
                return vehileNumber;
            }
        }

        private string FormatVehicleNumberCorrectly(string vehicleNo)
        {
            // Spaces and hyphens are dropped and letters upper-cased first, so "ka-05-mn-123"
            // becomes "KA05MN123".
            vehicleNo = vehicleNo.Replace(" ", "").Replace("-", "").ToUpperInvariant();
            // Pads a single-digit district code: two letters, one digit, one letter and four
            // digits get a 0 after the letters. Example: "mh 1-a 1234" becomes "MH1A1234" and then
            // "MH01A1234". Text of any other shape keeps only the cleanup above.
            vehicleNo = Regex.Replace(vehicleNo, @"^([A-Z]{2})(\d)([A-Z])(\d{4})$", "${1}0${2}${3}${4}");
            return vehicleNo;
        }

        /// <summary>
        /// Empty counts as valid, so a missing vehicle number never triggers the conversion prompt.
        /// </summary>
        public static bool IsValidVehicleNumber(string vehicleNumber)
        {

            if (string.IsNullOrEmpty(vehicleNumber))
            {
                return true;
            }

            // Two capital letters, two digits, one to three capital letters, then one to four
            // digits, with nothing around them. The match is case-sensitive: "MH12AB1234" passes,
            // while "mh12ab1234" and "MH1A1234" fail.
            string pattern = @"^[A-Z]{2}\d{2}[A-Z]{1,3}\d{1,4}$";
            return Regex.IsMatch(vehicleNumber, pattern);
        }


        /// <summary>
        /// Display flag set by the constructor. The request itself follows _shippedBySelf.
        /// </summary>
        public bool IsShippedByTransporter
        {
            get { return _isShippedByTransporter; }
            set { SetProperty(ref _isShippedByTransporter, value); }
        }

        public bool IsShippedBySelf
        {
            get { return _isShippedBySelf; }
            set { SetProperty(ref _isShippedBySelf, value); }
        }

        /// <summary>
        /// Both builders round these values to two decimals into totInvValue and totalValue. Only
        /// the sale builder sends OtherChargeValue, as Othchrg.
        /// </summary>
        public decimal TotalInVoiceValue { get; set; }
        public decimal TotalValue { get; set; }
        public decimal OtherChargeValue { get; set; }

        /// <summary>
        /// Shows the wait dialog, then checks for a missing number and an already-cancelled bill,
        /// and only then cancels with a blocking call. The finally block closes the dialog on every
        /// path, early returns included. A non-numeric number makes Convert.ToInt64 throw; the
        /// catch reports that with the connectivity message and logs the stack trace.
        /// </summary>
        private void CancelEWayBill(object obj)
        {
            try
            {
                _waitService.Show();
                UiServices.SetBusyState();
                if (string.IsNullOrEmpty(_eWayBillNumber))
                {
                    NotificationProvider.Error(CommonInfo.Caption,"EWay bill not generated yet.");
                    return;
                }

                if (Item.Head.IsCancelledEWayBill == true)
                {
                    NotificationProvider.Error(CommonInfo.Caption,"EWay bill already cancelled at " + Item.Head.CancelEwayBillDate.ToString());
                    return;
                }

                var authenticationAPIMaster = new AuthenticationAPIMaster(_fileConfigGst, _fileConfig);
                var eWayBillUsingMaster = new EWayBillUsingMaster(_fileConfigGst, authenticationAPIMaster);
                var response = eWayBillUsingMaster.CancelEwaybill(Convert.ToInt64(_eWayBillNumber)).Result;


                // A status_cd of "0" means the portal rejected the request. ErrorCodes translates
                // the raw message, and both texts are shown.
                if (response.status_cd == "0")
                {
                    var errorCodes = new ErrorCodes();
                    var errors = errorCodes.GetErrorDescription(response.Error.Message);
                    NotificationProvider.Error(CommonInfo.Caption,errors + " Message : " + response.Error.Message);
                    return;
                }

                if (response != null)
                {
                    Item.Head.EWayBillNumber ="";
                    Item.Head.IsCancelledEWayBill = true;
                    DateTime cancelDateTime;
                    // Any parse failure of cancelDate stores DateTime.MinValue, because the
                    // TryParseExact result is ignored.
                    DateTime.TryParseExact(response.Data.cancelDate, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out cancelDateTime);
                    Item.Head.CancelEwayBillDate = cancelDateTime;
                    // The head is saved here, so the cancelled state and the cleared number
                    // survive reopening the window.
                    _manageTransactions.AddOrModifyTransaction(Item.Head);
                    NotificationProvider.Info(CommonInfo.Caption,"EWayBill (" + _eWayBillNumber + ") Cancelled Successfully.");
                    EWayBillNumber ="";
                }
                else
                {
                    NotificationProvider.Info(CommonInfo.Caption,"EWayBill (" + _eWayBillNumber + ") Not Cancelled due to some issue.");
                }
            }

            catch (Exception ex)
            {
                NotificationProvider.Error(CommonInfo.Caption,"Some issue in cancellation of e-way bill.Please check your internate connectivity.");
                log.Error(ex.StackTrace);
            }
            finally
            {
                _waitService.Close();
            }
        }

        /// <summary>
        /// Any exception that leaves GenerateEwayBill is turned into a connectivity message and a
        /// false result, without logging.
        /// </summary>
        protected override bool Save(object parameter)
        {
            try
            {
                return GenerateEwayBill(parameter);
            }
            catch (Exception ex)
            {
                NotificationProvider.Error(CommonInfo.Caption,"Some issue in generating e-way bill.Please check your internate connectivity.");
                return false;
            }
        }


        /// <summary>
        /// Edition checks come first. The first attempt then runs with no computed distance, and a
        /// "721" rejection gets exactly one retry with a distance from LocationByAPI. On success
        /// the head is updated and saved; every failure returns false after a notification.
        /// </summary>
        private bool GenerateEwayBill(object obj)
        {
            EWayBillResponse response = null;
            try
            {
                UiServices.SetBusyState();

                // The trial edition never generates a bill. It shows the error and opens the
                // pricing page through GenerateHtml.OpenFile.
                if (CommonInfo.SoftwareTypeProp == SoftwareType.Trial)
                {
                    NotificationProvider.Error(CommonInfo.Caption, "You can not create eWay bill with trial version.Please buy");
                    var generateHtml = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
                    generateHtml.OpenFile("https://vendor-site.example/pricing");
                    return false;
                }
                else if (CommonInfo.SoftwareTypeProp == SoftwareType.Standarad)
                {
                    if (!CommonBusniess.useWebDatabase)
                    {
                        // From 180 e-way bills (600 for premium) on, no more is made, as the message says.
                        if (_manageTransactions.ListHeadWithEWayBill().Count >= 180)
                        {
                            NotificationProvider.Error(CommonInfo.Caption,"You can not create more than 180 eWay Bill with standard version in a year.Please buy premium to create more.");
                            var generateHtml = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
                            generateHtml.OpenFile("https://vendor-site.example/pricing");
                            return false;
                        }
                    }
                }
                else if (CommonInfo.SoftwareTypeProp == SoftwareType.License || CommonInfo.SoftwareTypeProp == SoftwareType.Premium)
                {
                    // Same count check as the standard edition with the higher limit. It is
                    // skipped when the web database is in use.
                    if (!CommonBusniess.useWebDatabase)
                    {
                        if (_manageTransactions.ListHeadWithEWayBill().Count >= 600)
                        {
                            NotificationProvider.Error(CommonInfo.Caption,"You can not create more than 600 eWay Bill with premium version in a year.Please contact aldavel.");
                            var generateHtml = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
                            generateHtml.OpenFile("https://vendor-site.example/contact");
                            return false;
                        }
                    }
                }

                GSTRAPI.EWayBill.EWayBill eWayBill;
                // The first attempt passes a null distance, so the builder falls back to "0", "10"
                // or the typed Distance.
                response = GenerateEWayBill(out eWayBill, null);
                if (response == null)
                {
                    // Null means EWayBillValidation failed. Its notifications already said why, so
                    // nothing more is shown.
                    return false;
                }
                if (response.status_cd == "0")
                {
                    var errorCodes = new ErrorCodes();
                    var errors = errorCodes.GetErrorDescription(response.Error.Message);
                    // Only a rejection whose message contains "721" is retried, once. The retried
                    // distance can still be replaced by "10" for equal pincodes or by a typed
                    // Distance, because the builders apply those rules after the passed value.
                    if (response.Error.Message.Contains("721"))
                    {
                        var partner = Item.Partner;
                        var locationByAPI = new LocationByAPI(_commonFuncDI, _fileConfig);
                        PartnerEntity shipToParty = null;
                        if (!string.IsNullOrEmpty(Item.Head.ShippedToId))
                        {
                            // If GetParty finds no party, shipToParty stays null and the distance
                            // call below throws, which ends in the generic catch.
                            shipToParty = _managePartner.GetParty(Item.Head.ShippedToId).FirstOrDefault();
                        }
                        else
                        {
                            shipToParty = partner;
                        }
                        // Distance is measured from the store address, state and pincode to the
                        // ship-to party, or to the billing partner when no ship-to id is set.
                        var distance = locationByAPI.GetDistance(CommonInfo.StoreAddress, "", CommonFunc.GetStateNameByValue(CommonInfo.StoreStateCode), CommonInfo.StorePincode,
                            shipToParty.Address, "", shipToParty.State, shipToParty.Pincode);
                        response = GenerateEWayBill(out eWayBill, distance);
                    }
                }

                // Logs the model from the last attempt, the retried one when a retry happened.
                string eMadel = JsonConvert.SerializeObject(eWayBill);
                log.Error("E Way Bill Model " + eMadel);

                // Checked again because the retry can also be rejected. Success is anything other
                // than "0".
                if (response.status_cd == "0")
                {
                    var errorCodes = new ErrorCodes();
                    var errors = errorCodes.GetErrorDescription(response.Error.Message);
                    string j = JsonConvert.SerializeObject(eWayBill);
                    log.Error("E Way Bill Model " + j);
                    NotificationProvider.Error(CommonInfo.Caption,errors + " Message : " + response.Error.Message);

                    return false;
                }

                DateTime ewayBillDateTime;
                // Both portal timestamps use a 12-hour clock with AM/PM. A parse failure stores
                // DateTime.MinValue.
                DateTime.TryParseExact(response.Data.EwayBillDate, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out ewayBillDateTime);

                DateTime validUptoDateTime;
                DateTime.TryParseExact(response.Data.validUpto, "dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out validUptoDateTime);

                // The head is updated in memory first and saved afterwards. EWayBillNumber is also
                // set so that the cancel paths, which read _eWayBillNumber, can find the new bill.
                Item.Head.VehicleNumber = _vehicleNumber;
                Item.Head.EWayBillNumber = response.Data.EwayBillNo;
                Item.Head.EwayBillDate = ewayBillDateTime;
                Item.Head.ValidUpto = validUptoDateTime;
                Item.Head.TransporterId = _transporterId;
                Item.Head.IsCancelledEWayBill = false;
                Item.Head.CancelEwayBillDate = null;
                EWayBillNumber = response.Data.EwayBillNo;
                _manageTransactions.AddOrModifyTransaction(Item.Head);

                NotificationProvider.Info(CommonInfo.Caption,"Eway Bill Generated Successfully with EWayBillNumber " + Item.Head.EWayBillNumber);
                return true;
            }
            catch (Exception ex)
            {
                // This message text comes from a failed host-name lookup and is reported as no
                // internet connection.
                if (ex.Message.Contains("No such host is known."))
                {
                    NotificationProvider.Error(CommonInfo.Caption,"Internet is not connected.");
                    return false;
                }
                // When the portal already returned a bill number before the exception, that number
                // and its date are logged so the issued bill can be traced.
                if (response != null && response.Data != null && !string.IsNullOrEmpty(response.Data.EwayBillNo))
                {
                    log.Info("EWay Bill created - " + response.Data.EwayBillNo + " Date " + response.Data.EwayBillDate);
                }
                log.Error(ex.Message + "  Inner Exception : " + ex.InnerException + "  " + ex.StackTrace);
                NotificationProvider.Error(CommonInfo.Caption,"There is some issue in creating eway bill.");
                return false;
            }
        }

        /// <summary>
        /// Sale and delivery challan use the sale builder, purchase uses the purchase builder, and
        /// any other type leaves the model null. The model is validated and logged, and the request
        /// is then posted with a blocking call.
        /// </summary>
        private EWayBillResponse GenerateEWayBill(out GSTRAPI.EWayBill.EWayBill eWayBill, string distance)
        {
            var partnerItem = Item.Partner;
            var shippedToId = Item.Head.ShippedToId;


            PartnerEntity shipToParty = null;

            if (!string.IsNullOrEmpty(Item.Head.ShippedToId))
            {
                // Taken from the head's ShippedToId. Without one, shipToParty stays null and every
                // builder helper falls back to the billing partner.
                shipToParty = _managePartner.GetParty(Item.Head.ShippedToId).FirstOrDefault();
            }

            eWayBill = null;
            if (Item.Head.TransactionType == TransactionType.Sale || Item.Head.TransactionType == TransactionType.DeliveryChallan)
            {
                eWayBill = GetEWayBillModelForSale(partnerItem, distance, shipToParty);
            }
            else if (Item.Head.TransactionType == TransactionType.Purchase || Item.Head.TransactionType == TransactionType.Purchase)
            {
                eWayBill = GetEWayBillModelForPurchase(partnerItem, distance, shipToParty);
            }

            if(!EWayBillValidation(partnerItem, eWayBill))
            {
                return null;
            }

            var eMadel = JsonConvert.SerializeObject(eWayBill);
            log.Error("E Way Bill Model " + eMadel);
            var authenticationAPIMaster = new AuthenticationAPIMaster(_fileConfigGst, _fileConfig);
            var eWayBillUsingMaster = new EWayBillUsingMaster(_fileConfigGst, authenticationAPIMaster);

            // When not shipped by self, the vehicle, mode, transporter name and transport document
            // fields are removed, and only transporterId is kept in the request.
            if (!_shippedBySelf)
            {
                eWayBill.vehicleNo = null;
                eWayBill.transMode = null;
                eWayBill.transporterName = null;
                eWayBill.transDocDate = null;
                eWayBill.transDocNo = null;
                eWayBill.vehicleNo = null;
                eWayBill.vehicleType = null;
            }
            // _shippedBySelf is also passed to the call, so the API gets the same choice that
            // decided which fields were blanked.
            return eWayBillUsingMaster.ewaybill(eWayBill, _shippedBySelf).Result;
        }

        private GSTRAPI.EWayBill.EWayBill GetEWayBillModelForSale(PartnerEntity SelectedPartner, string distance, PartnerEntity shipToParty)
        {
            var storeAddress = CommonInfo.StoreAddress;
            // Distance precedence: "0" first, then the passed distance, then "10" when the store
            // and destination pincodes are equal, and finally any typed Distance. Example: a retry
            // with a computed "245" to a ship-to party sharing the store pincode sends "10"; with
            // "32" typed, "32" is sent in every case.
            string kmDistance = "0";
            if (distance != null)
            {
                kmDistance = distance;
            }
            if (shipToParty == null)
            {
                if (CommonInfo.StorePincode == SelectedPartner.Pincode)
                {
                    kmDistance = "10";
                }
            }
            else
            {
                if (CommonInfo.StorePincode == shipToParty.Pincode)
                {
                    kmDistance = "10";
                }
            }
            if (!string.IsNullOrEmpty(_distance))
            {
                kmDistance = _distance;
            }
            string invoiceDate = null;
            var transactionBodyList = _manageTransactions.ListBody(Item.Head.Id);
            string stateCode = null;
            // The destination state decides between IGST and CGST/SGST: the ship-to party when
            // present, otherwise the billing partner.
            if (shipToParty != null)
            {
                stateCode = shipToParty.StateCode;
            }
            else
            {
                stateCode = SelectedPartner.StateCode;
            }
            var isIGST = _commonFuncDI.IsIGSTVisible(stateCode, CommonInfo.StoreStateCode);
            var dateTime = Item.Head.InvoiceDate;
            // The date is written as dd/MM/yyyy whatever the current culture. Validation rejects
            // anything that is not dd/MM/yyyy.
            invoiceDate = ((DateTime?)Item.Head.InvoiceDate)?.ToString(EWAY_BILL_DATE_FORMAT, CultureInfo.InvariantCulture);
            // Items are built from TransactionBody with the same empty-name filter used elsewhere.
            var itemList = GetItemList();

            // toStateCode keeps the billing partner's state while actToStateCode, address, place
            // and pincode follow the ship-to party. A partner without a GSTIN is sent as "URP",
            // and vehicleType "R" is sent only when a vehicle number exists. Convert.ToInt32 turns
            // a null state code or pincode into 0, but throws FormatException on empty or
            // non-numeric text.
            var eWayBill = new GSTRAPI.EWayBill.EWayBill
            {
                supplyType = "O",
                subSupplyType = "1",
                fromStateCode = Convert.ToInt32(CommonInfo.StoreStateCode),
                actFromStateCode = Convert.ToInt32(CommonInfo.StoreStateCode),
                actToStateCode = Convert.ToInt32(GetStateCode(Convert.ToInt32(SelectedPartner.StateCode), shipToParty)),
                toStateCode = Convert.ToInt32(SelectedPartner.StateCode),
                cessNonAdvolValue = 0,
                cessValue = CESS,
                fromAddr1 = CommonInfo.StoreAddress,
                fromPlace = CommonFunc.GetStateNameByValue(CommonInfo.StoreStateCode),
                fromGstin = CommonInfo.GstNumber,
                fromPincode = Convert.ToInt32(CommonInfo.StorePincode),
                fromTrdName = CommonInfo.StoreName,
                docType = GetDocType(CommonInfo.GstNumber, SelectedPartner.GSTNumber),
                docDate = invoiceDate,
                docNo = Item.Head.ReceiptNumber,
                toGstin = string.IsNullOrEmpty(SelectedPartner.GSTNumber) ? "URP" : SelectedPartner.GSTNumber,
                toAddr1 = GetAddress(SelectedPartner.Address, shipToParty),
                toPlace = GetPlace(SelectedPartner, shipToParty),
                toPincode = GetPinCode(SelectedPartner, shipToParty),
                transMode = "1",
                cgstValue = isIGST ? 0 : Math.Round(Item.Head.CGST, 2),
                igstValue = isIGST ? Math.Round(Item.Head.GST, 2) : 0,
                sgstValue = isIGST ? 0 : Math.Round(Item.Head.SGST, 2),
                totalValue = Math.Round(TotalValue, 2),
                totInvValue = Math.Round(TotalInVoiceValue, 2),
                toTrdName = SelectedPartner.Name,
                transactionType = GetTransactionType(SelectedPartner, shipToParty,null),
                subSupplyDesc = "NA",
                transDistance = kmDistance,
                itemList = itemList,
                transDocDate = "",
                dispatchFromGSTIN = CommonInfo.GstNumber,
                dispatchFromTradeName = CommonInfo.StoreName,
                shipToGSTIN = GetShiptoGSTIN(SelectedPartner, shipToParty),
                shipToTradeName = GetShipToName(SelectedPartner, shipToParty),
                transDocNo = _transportDocumentNumber,
                transporterId = _transporterId,
                vehicleNo = string.IsNullOrEmpty(_vehicleNumber) ? null : _vehicleNumber,
                vehicleType = (string.IsNullOrEmpty(_vehicleNumber) ? null : "R"),
                Othchrg = OtherChargeValue
            };
            return eWayBill;
        }

        /// <summary>
        /// The ship-to party's address, when present, replaces the billing partner's address.
        /// </summary>
        private string GetAddress(string address, PartnerEntity shipToParty)
        {
            if (shipToParty == null)
            {
                return address;
            }
            else
            {
                return shipToParty.Address;
            }
        }

        /// <summary>
        /// Returns the billing state unchanged without a ship-to party, otherwise the ship-to
        /// party's parsed state code.
        /// </summary>
        private int? GetStateCode(int stateCode, PartnerEntity shipToParty)
        {
            if (shipToParty == null)
            {
                return stateCode;
            }
            else
            {
                return Convert.ToInt32(shipToParty.StateCode);
            }
        }

        /// <summary>
        /// Pincode of the ship-to party when present, otherwise the billing partner's. Null becomes
        /// 0, and non-numeric text throws.
        /// </summary>
        private static int GetPinCode(PartnerEntity SelectedPartner, PartnerEntity shipToParty)
        {
            if (shipToParty == null)
            {
                return Convert.ToInt32(SelectedPartner.Pincode);
            }
            else
            {
                return Convert.ToInt32(shipToParty.Pincode);
            }
        }

        /// <summary>
        /// toPlace is filled with a state name, taken from the ship-to party when present.
        /// </summary>
        private static string GetPlace(PartnerEntity SelectedPartner, PartnerEntity shipToParty)
        {
            if (shipToParty == null)
            {
                return SelectedPartner.State;
            }
            else
            {
                return shipToParty.State;
            }
        }

        /// <summary>
        /// An empty GSTIN is sent as null, so the field carries no empty text. For a ship-to party
        /// a null GSTIN is passed through as null as well.
        /// </summary>
        private static string GetShiptoGSTIN(PartnerEntity SelectedPartner, PartnerEntity shipToParty)
        {
            if (shipToParty == null)
            {
                if (!string.IsNullOrEmpty(SelectedPartner.GSTNumber))
                {
                    return SelectedPartner.GSTNumber;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (shipToParty?.GSTNumber == string.Empty)
                {
                    return null;
                }
                else
                {
                    return shipToParty?.GSTNumber;
                }
            }
        }

        private string GetShipToName(PartnerEntity selectedPartner, PartnerEntity shipToParty)
        {
            if (shipToParty == null)
            {
                return selectedPartner.Name;
            }
            else
            {
                return shipToParty.Name;
            }
        }

        /// <summary>
        /// Decided only by which of the ship-to and dispatcher parties exist: neither gives 1,
        /// dispatcher only gives 2, ship-to only gives 3 and both give 4. The sale builder always
        /// passes a null dispatcher, so it gets 1 or 3.
        /// </summary>
        private static int GetTransactionType(PartnerEntity SelectedPartner, PartnerEntity shipToParty,PartnerEntity dispatcherParty)
        {
            if (shipToParty == null && dispatcherParty == null)
            {
                return 1;
            }
            else if(dispatcherParty!=null && shipToParty == null)
            {
                return 2;
            }
            else if (dispatcherParty == null && shipToParty != null)
            {
                return 3;
            }
            else if (dispatcherParty != null && shipToParty != null)
            {
                return 4;
            }
            else if (!string.IsNullOrEmpty(SelectedPartner.GSTNumber))
            {
                return 4;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// The partner is the sender and the store the receiver. The ship-to party is ignored here,
        /// transactionType is fixed at 4, and the vehicle number with type "R" is always set
        /// (removed later when not shipped by self).
        /// </summary>
        private GSTRAPI.EWayBill.EWayBill GetEWayBillModelForPurchase(PartnerEntity SelectedPartner, string distance, PartnerEntity shipToParty)
        {
            var partAddress = SelectedPartner.Address;
            var storeAddress = CommonInfo.StoreAddress;
            string kmDistance = "0";
            if (distance != null)
            {
                kmDistance = distance;
            }
            // IGST is chosen by comparing the partner's state with the store's state.
            bool isIGST = _commonFuncDI.IsIGSTVisible(SelectedPartner.StateCode, CommonInfo.StoreStateCode);
            // The "10" rule compares only the partner's pincode with the store's. A typed Distance
            // still overrides it on the next check.
            if (CommonInfo.StorePincode == SelectedPartner.Pincode)
            {
                kmDistance = "10";
            }
            if (!string.IsNullOrEmpty(_distance))
            {
                kmDistance = _distance;
            }
            string invoiceDate = null;
            var dateTime = Item.Head.InvoiceDate;
            // Same culture-independent date text as the sale builder, so validation parses it the
            // same way.
            invoiceDate = ((DateTime?)Item.Head.InvoiceDate)?.ToString(EWAY_BILL_DATE_FORMAT, CultureInfo.InvariantCulture);
            var itemList = GetItemList();
            var eWayBill = new GSTRAPI.EWayBill.EWayBill
            {
                supplyType = "I",
                subSupplyType = "1",
                fromStateCode = Convert.ToInt32(SelectedPartner.StateCode),
                actFromStateCode = Convert.ToInt32(SelectedPartner.StateCode),
                actToStateCode = Convert.ToInt32(CommonInfo.StoreStateCode),
                toStateCode = Convert.ToInt32(CommonInfo.StoreStateCode),
                cessNonAdvolValue = 0,
                cessValue = CESS,
                fromAddr1 = SelectedPartner.Address,
                fromPlace = SelectedPartner.State,
                fromGstin = SelectedPartner.GSTNumber,
                fromPincode = Convert.ToInt32(SelectedPartner.Pincode),
                toAddr1 = CommonInfo.StoreAddress,
                fromTrdName = SelectedPartner.Name,
                docType = GetDocType(CommonInfo.GstNumber, SelectedPartner.GSTNumber),
                docDate = invoiceDate,
                docNo = Item.Head.ReceiptNumber,
                toGstin = CommonInfo.GstNumber,
                toPlace = CommonFunc.GetStateNameByValue(CommonInfo.StoreStateCode),
                transMode = "1",
                toPincode = Convert.ToInt32(CommonInfo.StorePincode),
                cgstValue = isIGST ? 0 : Math.Round(Item.Head.CGST, 2),
                igstValue = isIGST ? Math.Round(Item.Head.IGST, 2) : 0,
                sgstValue = isIGST ? 0 : Math.Round(Item.Head.SGST, 2),
                totalValue = Math.Round(TotalValue, 2),
                totInvValue = Math.Round(TotalInVoiceValue, 2),
                toTrdName = CommonInfo.StoreName,
                transactionType = 4,
                subSupplyDesc = " ",
                transDistance = kmDistance,
                itemList = itemList,
                transDocDate = "",
                dispatchFromGSTIN = SelectedPartner.GSTNumber,
                dispatchFromTradeName = SelectedPartner.Name,
                shipToGSTIN = string.IsNullOrEmpty(SelectedPartner.GSTNumber) ? null : SelectedPartner.GSTNumber,
                shipToTradeName = CommonInfo.StoreName,
                transDocNo = _transportDocumentNumber,
                transporterId = _transporterId,
                vehicleNo = _vehicleNumber,
                vehicleType = "R"
            };

            return eWayBill;
        }

        /// <summary>
        /// "CHL" only when the store and party GSTINs are equal, and "INV" otherwise. Two null
        /// values also compare equal and give "CHL".
        /// </summary>
        private static string GetDocType(string companyGSTIN,string partyGSTIN)
        {
            if(companyGSTIN!=partyGSTIN)
            {
                return "INV";
            }
            return "CHL";
        }
        
        /// <summary>
        /// Runs every check and shows one notification per failure instead of stopping at the
        /// first, so the user sees all problems at once. It returns false if any check failed. The
        /// HSN step makes network calls.
        /// </summary>
        private bool EWayBillValidation(PartnerEntity SelectedPartner, GSTRAPI.EWayBill.EWayBill eWayBill)
        {
            bool flagValidation = true;
            if (string.IsNullOrEmpty(CommonInfo.GSPUserNameForEWayBill))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Please put GSP user name in company information tab.");
                flagValidation = false;
            }
            if (string.IsNullOrEmpty(CommonInfo.GSPPasswordForEWayBill))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Please put GSP password in company information tab.");
                flagValidation = false;
            }
            // Stops a second bill for a transaction that already has one; the message points the
            // user to printing instead.
            if (!string.IsNullOrEmpty(Item.Head.EWayBillNumber))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Ewaybill already generated for this invoice. Please print.");
                flagValidation = false;
            }
            if (string.IsNullOrEmpty(CommonInfo.GstNumber))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Company GST is mandatory.");
                flagValidation = false;
            }
            if (string.IsNullOrEmpty(_transporterId))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Please Enter Transporter GSTIN.");
                flagValidation = false;
            }
            if (string.IsNullOrEmpty(CustomerPinCode))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Party pincode is compulsary for EWayBill.");
                flagValidation = false;
            }
            if (string.IsNullOrEmpty(CompanyPinCode))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Party pincode is compulsary for EWayBill.");
                flagValidation = false;
            }
            if (string.IsNullOrEmpty(SelectedPartner.Pincode))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Party pincode is compulsary for EWayBill.");
                flagValidation = false;
            }
            if (string.IsNullOrEmpty(CommonInfo.StorePincode))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Party pincode is compulsary for EWayBill.");
                flagValidation = false;
            }
            if (string.IsNullOrEmpty(CommonInfo.StorePincode))
            {
                NotificationProvider.Error(CommonInfo.Caption,"Party pincode is compulsary for EWayBill.");
                flagValidation = false;
            }
            // Only a sale is held to "INV". A delivery challan whose GSTINs match passes with
            // "CHL".
            if (eWayBill.docType != "INV" && Item.Head.TransactionType == TransactionType.Sale)
            {
                NotificationProvider.Error(CommonInfo.Caption,"Doc type should be INV for sale.");
                flagValidation = false;
            }
            if (eWayBill.docDate == null)
            {
                NotificationProvider.Error(CommonInfo.Caption,"Doc date should not be null.");
                flagValidation = false;
            }
            if (eWayBill.docDate != null)
            {
                DateTime result;
                // Any text not exactly in dd/MM/yyyy leaves the default value and is rejected. A
                // day or month without a leading zero fails.
                DateTime.TryParseExact(eWayBill.docDate, EWAY_BILL_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
                if (result == default)
                {
                    NotificationProvider.Error(CommonInfo.Caption,"Doc date should be in this format ->dd/MM/yyyy");
                    flagValidation = false;
                }
            }
            if (eWayBill.docNo == null)
            {
                NotificationProvider.Error(CommonInfo.Caption,"docNo must have a value.");
                flagValidation = false;
            }
            // Receipt numbers longer than 16 characters are rejected before the request is sent.
            if (eWayBill.docNo != null && eWayBill.docNo.Length > 16)
            {
                NotificationProvider.Error(CommonInfo.Caption,"docNo/Receipt No should not be more than 16.");
                flagValidation = false;
            }
            // An empty transport document date skips this check, since the field is optional.
            if (!string.IsNullOrEmpty(eWayBill.transDocDate))
            {
                DateTime result;
                DateTime.TryParseExact(eWayBill.transDocDate, EWAY_BILL_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
                if (result == default)
                {
                    NotificationProvider.Error(CommonInfo.Caption,"transDocDate should be in in this format ->dd/MM/yyyy");
                    flagValidation = false;
                }
            }
            if (eWayBill.itemList.Any(x => string.IsNullOrEmpty(x.qtyUnit)))
            {
                // Names every product that lacks a unit in one comma-joined message.
                var missingUnitProductNames = string.Join(',', eWayBill.itemList.Where(x => string.IsNullOrEmpty(x.qtyUnit)).Select(x => x.productName).ToList());
                NotificationProvider.Error(CommonInfo.Caption,"Please assign unit for product->" + missingUnitProductNames);
                flagValidation = false;
            }
            // Units are compared case-insensitively with the values in CommonFunc.GetUnitList. On
            // failure Unit.pdf from the application folder is opened as well.
            var unitError = GetInvalidUnits(eWayBill.itemList.Select(x => x.qtyUnit).ToArray());
            if (unitError != null)
            {
                NotificationProvider.Error(CommonInfo.Caption,"Invalid Unit for eWaybill-->" + unitError.TrimEnd(','));
                var generateHtml = ActivatorUtilities.CreateInstance<GenerateHtml>(_serviceProvider);
                generateHtml.OpenFile(AppDomain.CurrentDomain.BaseDirectory + "Unit.pdf");
                flagValidation = false;
            }
            // Each row's HSN text is looked up as it is stored, so a leading zero (04021010) stays;
            // a missing HSN code becomes 0 and is still looked up through the API.
            var hsnError = GetInvalidHSN(TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName)).Select(x => x.HSNCode ?? "0").ToArray());
            if (hsnError != null)
            {
                NotificationProvider.Error(CommonInfo.Caption,"Invalid HSNCode for eWaybill-->" + hsnError.TrimEnd(','));
                flagValidation = false;
            }
            return flagValidation;
        }

        /// <summary>
        /// Returns the rejected codes as a comma-ended list, or null when all are valid. A code
        /// cached earlier as an error is reported again without a new lookup.
        /// </summary>
        private string GetInvalidHSN(IEnumerable<string> hsnCodes)
        {
            // Recreates the cache if it was cleared to null, so the lookups below can always add
            // to it.
            if (_hsnDescriptions == null)
            {
                _hsnDescriptions = new Dictionary<string, string>();
            }
            string hSNError = null;
            var fileConfigGSt = new FileConfigGst();
            var authenticationAPIMaster = new AuthenticationAPIMaster(_fileConfigGst, _fileConfig);
            var hsnDetail = new HSNDetail(_fileConfigGst, authenticationAPIMaster);
            // Example: for codes "1001", "9999", "1001" where 9999 is rejected, two requests are
            // made and the result is "9999,". The second "1001" is a cache hit, and since it is
            // not in _invalidHsnCodes nothing is added.
            foreach (var hsnCode in hsnCodes)
            {
                if (!_hsnDescriptions.ContainsKey(hsnCode.ToString()))
                {
                    var hsn = hsnDetail.GetHSNDescription(hsnCode.ToString());
                    var errorCodes = new ErrorCodes();
                    string errors = "";
                    // A returned error message marks the code invalid and caches the translated
                    // error in place of a description.
                    if (hsn != null && hsn.Error != null && hsn.Error?.Message != null)
                    {
                        errors = errorCodes.GetErrorDescription(hsn?.Error?.Message);
                        _hsnDescriptions.Add(hsnCode.ToString(), errors);
                        _invalidHsnCodes.Add(hsnCode.ToString());
                        hSNError += hsnCode.ToString() + ",";
                        continue;
                    }
                    // A valid code's description is trimmed and cached, so the next Save skips the
                    // lookup.
                    var product = hsn.Data.hsnDesc.Trim();
                    _hsnDescriptions.Add(hsnCode.ToString(), product);
                }
                else if (_invalidHsnCodes.Contains(hsnCode.ToString()))
                {
                    hSNError += hsnCode.ToString() + ",";
                }
            }
            return hSNError;
        }

        /// <summary>
        /// Returns null when every unit is valid, otherwise a comma-ended list that the caller
        /// trims. Example: if only "XYZ" is unknown in ["KGS","XYZ"], the result is "XYZ,". A null
        /// unit adds a bare comma.
        /// </summary>
        private string GetInvalidUnits(IEnumerable<string> units)
        {
            string unitError = null;
            foreach (var unit in units)
            {
                if (!IsValidUnit(unit))
                {
                    unitError += unit + ",";
                }
            }
            return unitError;
        }

        private bool IsValidUnit(string unit)
        {

            // String.Equals with a null unit returns false, so a missing unit is always invalid
            // here as well.
            if (CommonFunc.GetUnitList().Any(x => x.Value.Equals(unit, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects one message per item for an HSN code that is null or 0 (text that failed to
        /// parse in GetItem also ends up as 0) and for a missing unit. Messages are joined by
        /// newlines, giving an empty string when there are none.
        /// </summary>
        private string ValidationForItems(GSTRAPI.EWayBill.ItemList[] itemList)
        {
            List<string> errors = new List<string>();
            foreach (var item in itemList)
            {
                if (item.hsnCode == null || item.hsnCode == 0)
                {
                    errors.Add("HSN code is mandatory for " + item.productName);
                }
                if (string.IsNullOrEmpty(item.qtyUnit))
                {
                    errors.Add("Unit is mandatory for " + item.productName);
                }
            }

            return string.Join('\n', errors);
        }

        private GSTRAPI.EWayBill.ItemList[] GetItemList()
        {
            var itemList = new List<GSTRAPI.EWayBill.ItemList>();
            // The same empty-name filter as GenerateEWayBillAPI and the HSN check, so items and
            // HSN codes line up row for row.
            var transactionBody = TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName)).ToList();
            foreach (var item in transactionBody)
            {
                itemList.Add(GetItem(item));
            }
            return itemList.ToArray();
        }

        /// <summary>
        /// Maps one grid row to a request item. The ship-to party is fetched again for every row to
        /// choose the tax split, so each row costs one GetParty call when a ship-to id is set.
        /// </summary>
        private GSTRAPI.EWayBill.ItemList GetItem(BindableTransactionBodyListEntity item)
        {
            var gSTRAPIItem = new GSTRAPI.EWayBill.ItemList();
            PartnerEntity shipToParty = null;
            if (!string.IsNullOrEmpty(Item.Head.ShippedToId))
            {
                shipToParty = _managePartner.GetParty(Item.Head.ShippedToId).FirstOrDefault();
            }
            var state = GetStateCode(Convert.ToInt32(Item.Partner.StateCode), shipToParty);
            // Both sides are compared without leading zeros: a partner state "07" becomes the int
            // 7 and prints as "7", and the store code "07" is trimmed to "7".
            var isIGST = _commonFuncDI.IsIGSTVisible(state.ToString(), CommonInfo.StoreStateCode.TrimStart('0'));
            var transactionBodyEntity = item.Item;
            // The slab is split evenly when CGST/SGST applies. Example: slab 18 gives cgstRate 9,
            // sgstRate 9 and igstRate 0; when IGST applies it gives igstRate 18 and the other two
            // 0.
            gSTRAPIItem.cgstRate = isIGST ? 0 : Convert.ToDecimal(item.GSTTaxSlab) / 2;
            gSTRAPIItem.igstRate = isIGST ? Convert.ToDecimal(item.GSTTaxSlab) : 0;
            gSTRAPIItem.sgstRate = isIGST ? 0 : Convert.ToDecimal(item.GSTTaxSlab) / 2;
            int val;
            // The HSN text becomes an int, so leading zeros are lost ("04021010" becomes 4021010)
            // and non-numeric text becomes 0.
            int.TryParse(item.HSNCode, out val);
            gSTRAPIItem.hsnCode = val;

            gSTRAPIItem.productDesc = item.ProductName;
            gSTRAPIItem.productName = item.ProductName;
            gSTRAPIItem.qtyUnit = item.Unit;
            gSTRAPIItem.quantity = Math.Round(Convert.ToDecimal(item.Quantity), 2);
            // The taxable amount comes from CommonCalucation.GetSumPrice with the row's quantity
            // and discount and the head's transaction type, rather than from a stored row total.
            var taxableAmount = CommonCalucation.GetSumPrice(transactionBodyEntity, item.Quantity, true, true, item.Discount,
                Item.Head.TransactionType);
            gSTRAPIItem.taxableAmount =taxableAmount;
            // CESS is sent as a rate per item, while the header sends the CESS property as a
            // value.
            gSTRAPIItem.cessRate = Convert.ToDecimal(item.CESS);
            return gSTRAPIItem;
        }

        protected override void Print(object parameter)
        {
            // The print action always goes to PrintEWayBill and its own checks, whatever the
            // parameter.
            PrintEWayBill(parameter);
        }

    }
}
