/*
 * Backs the add/edit form for a trading party that can be a customer, a supplier or both. Most
 * property setters write the entered value straight into the bound PartnerEntity. On construction
 * it reads field visibility from an XML settings file, snapshots the entity through
 * ICommonFuncDI.Clone, and seeds role, state, receive/pay and opening-balance fields from the
 * item. Entering a GST number validates it, checks it for duplicates and runs a remote lookup that
 * fills name, address, pincode and state; a pincode entered without a GST number resolves the
 * state in the background. Save checks state, receive/pay, GST, name and opening balance, then
 * creates or modifies the party through IManagePartners, passing any images returned from the
 * document viewer, and Close compares the snapshot with Item before asking to discard changes.
 */
using CommonLib;
using EntityLayer;
using GSTRAPI;
using GSTRAPI.GSTIN;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using Aldavel.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using BusinessLayer.Interface;
using Common;
using ImageManagerApp.Services;
using log4net;
using Aldavel.Service;
using Aldavel.ViewModel;
using Aldavel.ViewModel.DocumentViewerViewer;
using Aldavel.Views.DocumentViewer;
using QuaraLix;

namespace Red_Inventory_Management.ViewModel
{
    public class EditPartnerViewModel : EditItemModel<PartnerEntity>
    {

        /// <summary>
        /// Injected helper used to clone the entity, compare it with the snapshot on close and get
        /// the settings file name; it stays null when the parameterless constructor is used.
        /// </summary>
        private readonly ICommonFuncDI _commonFuncDI = null;

        /// <summary>
        /// Snapshot of the entity taken at construction and again after each successful save; Close
        /// compares it with Item to decide whether to ask before discarding.
        /// </summary>
        private PartnerEntity _partnerEntity;

        /// <summary>
        /// Hides the inherited log member so messages from this class are logged under its own
        /// type.
        /// </summary>
        private new static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IManagePartners _managePartner;

        private DateTime? _dateOfBirth;

        private DateTime? _anniversaryDate;

        private bool _IsNameForced;

        /// <summary>
        /// Written by displayName as "Party", "Customer" or "Supplier" and read by Init, so Clear
        /// can give a fresh entity the same role as the last one shown.
        /// </summary>
        public string WhichPageAreWe;

        /// <summary>
        /// Only written: Close stores the comparison result here and a successful Save resets it.
        /// </summary>
        private bool _isEdit;

        public DateTime? DateOfBirth
        {
            get { return _dateOfBirth; }
            set { SetProperty(ref _dateOfBirth, value); }
        }
        
        public DateTime? AnniversaryDate
        {
            get { return _anniversaryDate; }
            set { SetProperty(ref _anniversaryDate, value); }
        }

        public bool IsNameForced {
            get { return _IsNameForced; }
            set { SetProperty(ref _IsNameForced, value); }
        }

        public EditPartnerViewModel(PartnerEntity item, bool newRecord, string itemName,
            ICommonFuncDI commonFuncDI, IManagePartners managePartner)
            :base(item, newRecord, itemName, null, null)
        {
            _commonFuncDI = commonFuncDI;
            _managePartner = managePartner;
            // WhichPageAreWe has not been assigned yet at this point, so Init takes the role from
            // Item's own Customer and Supplier flags and then sets WhichPageAreWe through
            // displayName.
            Init(WhichPageAreWe);
            
            ReadVisibility();
            // as translation of BaseEntity to PartnerEntity will not return every param available in base.Item
            _partnerEntity = _commonFuncDI.Clone(item);

            if (CommonInfo.StoreStateCode != null && Item.State == null)
            {
                Item.State = CommonFunc.GetStateNameByValue(CommonInfo.StoreStateCode);
            }

            if (IsNewItem())
            {
                IsPartyIdVisible = Visibility.Collapsed;
                // With both flags true the expression on the next line yields "Both", and that
                // setter also shows receive/pay and labels the name field as a party.
                Item.Customer = true;
                Item.Supplier = true;
                SelectCustomerOrSupplier = Item.Supplier && Item.Customer ? "Both" : Item.Customer ? "Customer" : "Supplier";
                DateOfBirth = null;
                AnniversaryDate = null;
                IsStateEnable = true;
                IsStateEditable = true;
            }
            else
            {
                IsPartyIdVisible = Visibility.Visible;
                // For an existing record a stored ReceivePay wins; otherwise a customer-only party
                // defaults to Receive and a supplier-only party to Pay, while a party that is both
                // with nothing stored leaves SelectedReceivePay empty.
                if (Item.ReceivePay != null)
                {
                    ShowReceivePay = true;
                    SelectedReceivePay = ((int)Item.ReceivePay).ToString();
                }
                else if (Item.Customer && !Item.Supplier)
                {
                    ShowReceivePay = true;
                    SelectedReceivePay = ((int)ReceivePayType.Receive).ToString();
                }
                else if (Item.Supplier && !Item.Customer)
                {
                    ShowReceivePay = true;
                    SelectedReceivePay = ((int)ReceivePayType.Pay).ToString();
                }
            
                // Assigning through the properties runs their setters: Name is upper-cased, and
                // Pincode runs before GSTNumber while Item.GSTNumber still holds the stored
                // number, so a party with a GST number skips the pincode state lookup. The
                // GSTNumber setter compares its trimmed upper-case value with Item.GSTNumber, so a
                // stored number already in that form starts no remote lookup.
                Name = Item.Name;
                Address = Item.Address;
                AdhaarNumber = Item.AdhaarNumber;
                Pincode = Item.Pincode;
                GSTNumber = Item.GSTNumber;
                // A missing balance shows as "0". Decimal Math.Round rounds halves to even, so
                // 12.345 shows as "12.34" and 12.355 as "12.36"; Convert.ToString uses the current
                // culture's decimal separator.
                OpeningBalance = Convert.ToString(Math.Round(Item.OpeningBalance ?? default(decimal), 2));
                // An unset DateTime (DateTime.MinValue) is shown as an empty date rather than as
                // the first day of year one.
                DateOfBirth = Item.DateOfBirth == default(DateTime) ? default(DateTime?) : Item.DateOfBirth;
                AnniversaryDate = Item.AnniversaryDate == default(DateTime) ? default(DateTime?): Item.AnniversaryDate;
                //if Gst is filled keep the state of the party and lock it
                if (!string.IsNullOrEmpty(GSTNumber))
                {
                    SelectState = Item.State;
                    IsStateEnable = false;
                }
                else
                {
                    IsStateEnable = true;
                    IsStateEditable = true;
                }
            }

            HasMinimizeButton = false;
        }

        /// <summary>
        /// Leaves _commonFuncDI and _managePartner null, so members that call them would
        /// dereference null on an instance built this way.
        /// </summary>
        public EditPartnerViewModel() : base((ICommonFuncDI)null)
        {
        }
        /// <summary>
        /// Read the Whichpagearewe 
        /// set customer or supplier using it 
        /// and set displayname according to it.
        /// </summary>
        /// <param name="WhichPageAreWe">name of person party,customer or supplier</param>
        private void Init(string WhichPageAreWe)
        {
            // Only the exact strings "Customer" and "Supplier" force a role; "Party" or null
            // leaves Item's flags as they are.
            if (WhichPageAreWe == "Customer")
            {
                Item.Customer = true;
                Item.Supplier = false;
            }
            if (WhichPageAreWe == "Supplier")
            {
                Item.Customer = false;
                Item.Supplier = true;
            }
            // The combo visibility and the label are computed from the flags before
            // DefaultSupplier can switch both flags on, so a party that had neither flag keeps the
            // role combo visible.
            IsCustomerOrSupplier();
            displayName();
            DefaultSupplier();
            DefaultState();

            IsNameForced = true;
            // Builds the receive/pay choices from the ReceivePayType names, each shown by its
            // description and keyed by its integer value; SelectedReceivePay holds that integer as
            // a string, which Save parses back with Enum.Parse.
            ReceivePayList = CommonLib.CommonFunc.GetEnumValues(typeof(ReceivePayType)).Select(name =>
            {
                var enumvalue = (ReceivePayType) Enum.Parse(typeof(ReceivePayType), name);
                return new Aldavel.Model.CustomList(CommonLib.CommonFunc.GetEnumDescription(enumvalue), (int) enumvalue);
            }).ToList();
        }
        private bool IsNewItem()
        {
            // Treats both "0" and a null or empty Id as unsaved; Save decides between create and
            // modify by the base class's NewRecord instead.
            return Item.Id == "0" || string.IsNullOrEmpty(Item.Id);
        }
        /// <summary>
        /// Select both customer and supplier
        /// if supplier && customer both false
        /// </summary>
        public void DefaultSupplier()
        {
            // IF NO VALUE IS SET THEN SELECT BOTH
            if (!Item.Customer && !Item.Supplier)
            {
                // The "Both" setter sets Customer and Supplier to true and shows receive/pay.
                SelectCustomerOrSupplier = "Both";
            }
        }
        /// <summary>
        /// set supplier combo visibility according  supplier or customer
        /// </summary>
        private void IsCustomerOrSupplier()
        {
            // The role combo is collapsed as soon as either flag is set and shown only when
            // neither is.
            if (Item.Supplier || Item.Customer)
            {
                SupplierAndCustomerVisibility = Visibility.Collapsed;
            }
            else
            {
                SupplierAndCustomerVisibility = Visibility.Visible;

            }
        }
        public string _diplayName;
       
        public string DisplayName
        {
            get { return _diplayName; }
            set { SetProperty(ref _diplayName, value); }
        }
        /// <summary>
        /// Set Displayname of view
        /// </summary>
        public void displayName()
        {
            // Neither flag or both flags give the generic party label; the else branch is reached
            // only with exactly one flag set, so only one of its two checks applies.
            if (!(Item.Supplier || Item.Customer) || (Item.Customer && Item.Supplier))
            {

                DisplayName = "°Party Name:";
                WhichPageAreWe = "Party";
            }
            else
            {
                if (Item.Customer)
                {
                    DisplayName = "°Customer Name:";
                    WhichPageAreWe = "Customer";
                }
                if (Item.Supplier)
                {
                    DisplayName = "°Supplier Name:";
                    WhichPageAreWe = "Supplier";
                }
            }

        }
        private Visibility _supplierAndCustomerVisibility;
        public Visibility SupplierAndCustomerVisibility
        {
            get { return _supplierAndCustomerVisibility; }
            set { SetProperty(ref _supplierAndCustomerVisibility, value); }
        }
        
        /// <summary>
        /// Choices offered by the role combo; SelectCustomerOrSupplier compares against these exact
        /// strings.
        /// </summary>
        private List<string> _customerOrSupplier = new List<string>()
            {"Supplier", "Customer","Both"};
        public List<string> CustomerOrSupplier
        {
            get { return _customerOrSupplier; }
            set { SetProperty(ref _customerOrSupplier, value); }
        }
        private List<Aldavel.Model.CustomList> _receivePayList;
        public List<Aldavel.Model.CustomList> ReceivePayList
        {
            get { return _receivePayList; }
            set { SetProperty(ref _receivePayList, value); }
        }
        private bool _showReceivePay = true;
        public bool ShowReceivePay
        {
            get { return _showReceivePay; }
            set { SetProperty(ref _showReceivePay, value); }
        }
        private string _selectedReceivePay;
        public string SelectedReceivePay
        {
            get { return _selectedReceivePay; }
            set { SetProperty(ref _selectedReceivePay, value); }
        }
        private string _GSTNumber;
        public string GSTNumber
        {
            get { return _GSTNumber; }
            set 
            { 
                // A null value is ignored, so the number cannot be set to null from here; an empty
                // string still passes. Example: " ab12 " is stored as "AB12".
                if(value == null) return;
                SetProperty(ref _GSTNumber, value.ToUpper().Trim());
                // Item.GSTNumber still holds the previous value here, so the lookup runs only when
                // the number changed. Item is then updated with the new number whatever GetDetail
                // reported.
                if (_GSTNumber != Item.GSTNumber)
                {
                    GetDetail(_GSTNumber);
                }
                Item.GSTNumber = _GSTNumber;
            }
        }
        private string _address;
        public string Address
        {
            get { return _address; }
            // Address and the similar setters write through to Item, so the entity follows the
            // form as the user types.
            set { SetProperty(ref _address, value);Item.Address = _address;}
        }
        private string _adhaarNumber;
        public string AdhaarNumber
        {
            get { return _adhaarNumber; }
            set { SetProperty(ref _adhaarNumber, value);Item.AdhaarNumber = _adhaarNumber;}
        }
        private string _pincode;
        public string Pincode
        {
            get { return _pincode; }
            set
            {
                SetProperty(ref _pincode, value);Item.Pincode = _pincode;
                // A GST number fixes the state, so the pincode is stored but no state lookup is
                // made.
                if (!string.IsNullOrEmpty(Item.GSTNumber))
                {
                    return;
                }
                // Fewer than six characters, for example "5600", skips the lookup; "560001" goes
                // ahead.
                if (_pincode == null || _pincode?.Length < 6)
                {
                    return;
                }
                
                // The lookup runs in the background; on completion it sets State, StateCode and
                // the selected state from the result, replacing any state picked meanwhile. Errors
                // are ignored and leave the state unchanged.
                PincodeService.GetStateFromPincode(_pincode).FireAndForget(state =>
                {
                    Item.State = state;
                    // The state dictionary maps names to codes; with no matching key
                    // FirstOrDefault yields a default pair, so StateCode becomes null.
                    var code = CommonLib.CommonFunc.GetAllStates().Where(x => x.Key == state).FirstOrDefault().Value;
                    Item.StateCode = code;
                    SelectState = state;
                }, error => { });
            }
        }
        private string _name;
        public string Name
        {
            get { return _name; }
            // Upper-cases every entry, for example "abc traders" becomes "ABC TRADERS", before
            // writing it to Item.
            set { SetProperty(ref _name, value.ToUpper());Item.Name = _name;}
        }

        private bool _isStateEditable;
        public bool IsStateEditable
        {
            get { return _isStateEditable; }
            set { SetProperty(ref _isStateEditable, value); }
        }

        private bool _isStateEnable;
        public bool IsStateEnable
        {
            get { return _isStateEnable; }
            set { SetProperty(ref _isStateEnable, value); }
        }
        private void GetDetail(string gSTNumber)
        {
            try
            {
                // An empty number skips the format check here and stops further down before any
                // lookup.
                if (!string.IsNullOrEmpty(gSTNumber) && !GSTINValidator.validGSTIN(gSTNumber))
                {
                    NotificationProvider.Error("Error", "Not a valid GST  number");
                    return;
                }

                // Item.GSTNumber at this point is the value from before the edit, since the
                // GSTNumber setter writes Item after this call returns; the query itself uses the
                // new number and the party's Id.
                var duplicateMessage = _managePartner.IsDuplicateGSTNumber(gSTNumber, Item.Id);
                if (!string.IsNullOrEmpty(Item.GSTNumber) && duplicateMessage != null)
                {
                    NotificationProvider.Error("Error", "GST  number duplicate.Already used for " + duplicateMessage.Name);
                    return;
                }
                if (string.IsNullOrEmpty(gSTNumber))
                    return;
                NotificationProvider.Info("Aldavel", "Fethcing detail.");

                // Shows a busy cursor while the synchronous remote call runs.
                UiServices.SetBusyState();
                IFileConfigGst fileConfigGst = new FileConfigGst();
                var gstinSearch = new GSTINSearch(fileConfigGst);
                var gstUserModel = gstinSearch.GetGSTUserDetail(gSTNumber);
                // Address joins the building, street and locality parts. Setting Pincode runs its
                // setter, which may start the background state lookup while Item still has no GST
                // number; Name is upper-cased by its setter.
                Address = gstUserModel.PRADR.addr.bnm + " " + gstUserModel.PRADR.addr.st + ","  + gstUserModel.PRADR.addr.loc;
                Pincode = gstUserModel.PRADR.addr.pncd;
                var stateCode = gstUserModel.PRADR.addr.stcd;
                Name = gstUserModel.tradeNam;
                var stateDictionary = CommonLib.CommonFunc.GetAllStates().Values;
                // The returned state code is selected only if it is one of the state keys; the
                // state control is disabled either way.
                if (CommonLib.CommonFunc.GetAllStates().Keys.Contains(stateCode))
                {
                    SelectState = stateCode;
                }
                IsStateEnable = false;
            }
            catch (Exception e)
            {
                // Any failure during validation or lookup is only logged by its message; fields
                // already filled before the failure stay filled.
                log.Error("GetUserDetail--" + e.Message);
            }
        }

        private string _selectCustomerOrSupplier;
        /// <summary>
        /// set party.customer and party.supplier
        /// acording to string 
        /// </summary>
        public string SelectCustomerOrSupplier
        {
            get
            {
                return _selectCustomerOrSupplier;
            }
            set
            {
                SetProperty(ref _selectCustomerOrSupplier, value);
                // Any value other than "Customer" or "Supplier", including null, sets both roles.
                // Receive/pay is shown only for both, because Save forces the direction for a
                // single role.
                if(_selectCustomerOrSupplier=="Customer")
                {
                    Item.Customer = true;
                    Item.Supplier = false;
                    ShowReceivePay = false;
                }
                else if (_selectCustomerOrSupplier == "Supplier")
                {
                    Item.Supplier = true;
                    Item.Customer = false;
                    ShowReceivePay = false;
                }
                else
                {
                    Item.Supplier = true;
                    Item.Customer = true;
                    ShowReceivePay = true;

                }
                // Refreshes the label and WhichPageAreWe after every change of role.
                displayName();
            }
        }
        protected override bool Save(object parameter)
        {
            log.Debug("Save " + ItemName);
            // The checks below run in order and the first failure shows a message and returns
            // false, leaving Item with whatever changes were already made to it.
            if (Item.GSTNumber != null) Item.GSTNumber = Item.GSTNumber.ToUpper();
            if (string.IsNullOrEmpty(Item.State))
            {
                NotificationProvider.Error("Error", "State is Mandatory");
                return false;
            }
            // The state must be one of the keys returned by GetAllStates.
            if (CommonLib.CommonFunc.GetAllStates().Where(x => x.Key == Item.State).ToList().Count == 0)
            {
                NotificationProvider.Error(CommonInfo.Caption, "State is not valid");
                return false;
            }
            // item.state demands key of state so lets chek for it
            if(Item.State != null  && Item.State.Length > 2)
            {
                if (CommonLib.CommonFunc.GetAllStates().ContainsKey(Item.State))
                {
                    // A key longer than two characters is translated to its mapped value for
                    // StateCode; a key of two characters or fewer is copied as it is.
                    var code = CommonLib.CommonFunc.GetAllStates()[Item.State];
                    Item.StateCode = code;
                }
                else
                {
                    NotificationProvider.Error("Error", "Invalid state");
                    return false;
                }
            }
            else
            {
                Item.StateCode = Item.State;
            }

            //if party is both customer and supplier with an opening balance, receivePay is mandatory
            if (Item.Customer && Item.Supplier && !(string.IsNullOrEmpty(_openingBalance)) && CommonFunc.IsValidDecimal(_openingBalance, out var enteredBalance) && enteredBalance > 0 && string.IsNullOrEmpty(SelectedReceivePay) )
            {
                // Example: both roles, balance "500" and no receive/pay choice stop here; a
                // balance of "0" passes this check.
                NotificationProvider.Error("Error", "You need to define Receive/Pay");
                return false;
            }
            // A single role forces the direction and overrides any earlier choice; a party that is
            // both keeps the user's selection.
            if (Item.Customer && !Item.Supplier)
            {
                Item.ReceivePay = ReceivePayType.Receive;
                SelectedReceivePay = ((int) ReceivePayType.Receive).ToString();
            }
            else if (Item.Supplier && !Item.Customer)
            {
                Item.ReceivePay = ReceivePayType.Pay;
                SelectedReceivePay = ((int) ReceivePayType.Pay).ToString();
            }

            // Repeats the format and duplicate checks from GetDetail, because the GSTNumber setter
            // stores the number in Item even when GetDetail rejected it.
            if (!string.IsNullOrEmpty(Item.GSTNumber) && !GSTINValidator.validGSTIN(Item.GSTNumber))
            {
                NotificationProvider.Error("Error", "Not a valid GST  number");
                return false;
            }
            if (!string.IsNullOrEmpty(Item.GSTNumber))
            {
                var duplicateMessage = _managePartner.IsDuplicateGSTNumber(Item.GSTNumber, Item.Id);
                if (!string.IsNullOrEmpty(Item.GSTNumber) && duplicateMessage != null)
                {
                    NotificationProvider.Error("Error", "GST number duplicate.Already used for " + duplicateMessage.Name);
                    return false;
                }
            }
            if (string.IsNullOrEmpty(Item.Name))
            {
                NotificationProvider.Error(CommonInfo.Caption, "Party name can't be blank.");
                return false;
            }
            // The date pickers bind to the backing fields, so their values reach Item only here.
            Item.DateOfBirth = _dateOfBirth;
            Item.AnniversaryDate = _anniversaryDate;
            
            var saveResult = false;
            decimal val;
            // A blank or non-numeric balance stops the save. A negative value is reported and
            // also stops the save.
            if (CommonFunc.IsValidDecimal(_openingBalance, out val))
            {
                if (val >= 0)
                {
                    Item.OpeningBalance = val;
                    // SelectedReceivePay holds the enum's integer as text, for example "1", which
                    // Enum.Parse turns back into the matching ReceivePayType; receive/pay is
                    // written only together with a valid balance.
                    if (SelectedReceivePay != null)
                    {
                        Item.ReceivePay =
                            (ReceivePayType) Enum.Parse(typeof(ReceivePayType), SelectedReceivePay.ToString());
                    }
                }
                else
                {
                    NotificationProvider.Error("Opening Balance", "Opening Balance should not be negative");
                    return false;
                }
            }
            else
            {
                NotificationProvider.Error("Opening Balance", "Opening Balance should be valid decimal value");
                return false;
            }


            if (NewRecord)
            {
                // The new Guid is assigned before the duplicate name checks, so a rejected save
                // leaves it on Item and the next attempt replaces it.
                Item.Id = Guid.NewGuid().ToString();
                // Only for a medical store are names already used by a dealer or a customer
                // rejected; the Id is passed so the record is not matched against itself.
                if (CommonFunc.IsMedicalStore(CommonInfo.StoreType))
                {
                    if (_managePartner.IsDealerAlreadyExistByName(Item.Id, Item.Name).Count > 0)
                    {
                        NotificationProvider.Error((NewRecord ? "New" : "Edit") + " party error", $"Party with same Name number already exist.");
                        return false;
                    }
                    if (_managePartner.IsCustomerAlreadyExistByName(Item.Id, Item.Name).Count > 0)
                    {
                        NotificationProvider.Error((NewRecord ? "New" : "Edit") + " party error", $"Party with same Name number already exist.");
                        return false;

                    }
                    // imageModels is set only once the document viewer has closed; until then the
                    // overload without images is used.
                    if (imageModels == null)
                    {
                        saveResult = _managePartner.NewPartner(Item);
                    }
                    else
                    {
                        saveResult = _managePartner.NewPartner(Item, imageModels);
                    }
                }
                else
                {
                    if (imageModels == null)
                    {
                        saveResult = _managePartner.NewPartner(Item);
                    }
                    else
                    {
                        saveResult = _managePartner.NewPartner(Item, imageModels);
                    }
                }
                
            }
            else
            {
                // Edits run the same name checks as new records, excluding this record by its Id.
                if (CommonFunc.IsMedicalStore(CommonInfo.StoreType))
                {
                    if (_managePartner.IsDealerAlreadyExistByName(Item.Id, Item.Name).Count > 0)
                    {
                        NotificationProvider.Error((NewRecord ? "New" : "Edit") + " party error", $"Party with same Name number already exist.");
                        return false;
                    }
                    if (_managePartner.IsCustomerAlreadyExistByName(Item.Id, Item.Name).Count > 0)
                    {
                        NotificationProvider.Error((NewRecord ? "New" : "Edit") + " party error", $"Party with same Name number already exist.");
                        return false;

                    }
                    if (imageModels == null)
                    {
                        saveResult = _managePartner.ModifyPartner(Item);
                    }
                    else
                    {
                        saveResult = _managePartner.ModifyPartner(Item, imageModels);
                    }
                }
                else
                {
                    if (imageModels == null)
                    {
                        saveResult = _managePartner.ModifyPartner(Item);
                    }
                    else
                    {
                        saveResult = _managePartner.ModifyPartner(Item, imageModels);
                    }
                }
                
            }
            // Any false result from the party manager is reported as a duplicate name.
            if (!saveResult)
            {
                NotificationProvider.Error($"{(NewRecord ? "New" : "Edit")} party error", "Party name already exist.");
            }
            else
            {
                _isEdit = false;
                // Takes a fresh snapshot so Close treats the state just saved as unchanged.
                _partnerEntity = _commonFuncDI.Clone(Item);
            }

            return saveResult;
        }
        private bool _showDocument = true;
        public bool ShowDocument
        {
            get { return _showDocument; }
            set { SetProperty(ref _showDocument, value); }
        }
        /// <summary>
        /// create new item
        /// </summary>
        private void Clear()
        {
            // Init runs with the current WhichPageAreWe, so after showing a supplier the fresh
            // entity is set to supplier only.
            Item = new PartnerEntity();
            Init(WhichPageAreWe);
        }
       /// <summary>
       /// default state is common fron app setting
       /// </summary>
        public void DefaultState()
        {
            // Only a party with no state gets the name mapped from the store's state code, and the
            // selection is kept in step with it.
            if (CommonInfo.StoreStateCode != null && Item.State == null)
            {
                Item.State = CommonLib.CommonFunc.GetStateNameByValue(CommonInfo.StoreStateCode);
                SelectState = Item.State;
            }
        }
        private string _selectState;
        /// <summary>
        /// Get selected state to set in entity
        /// </summary>
        public string SelectState
        {
            get
            {
                return _selectState;
            }
            set
            {
                SetProperty(ref _selectState, value);
                // Writes through to Item.State, so Save checks whatever is selected, whether
                // picked by the user or set by the GST or pincode lookups.
                Item.State = value;
            }
        }
        /// <summary>
        /// intermidatery function which ask for close if edit happend
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected override bool Close(object parameter)
        {
            // AreEqual true means Item still matches the snapshot, and the window closes without
            // asking.
            _isEdit = _commonFuncDI.AreEqual(_partnerEntity, Item);
            if (_isEdit) return CloseFinally(parameter);
            //ask for close app if edit happend
            //start closefinally when parameter is yes
            return MessageBox.Show("Exit Without Save?", CommonInfo.MESSAGE_BOX_CAPTION, MessageBoxButton.YesNo) ==
                   MessageBoxResult.Yes && CloseFinally(parameter);
        }
        /// <summary>
        /// if there is param close it as the window
        /// if no param set the close window flag
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            // A non-null parameter is cast to Window and closed directly; without one,
            // CloseWindowFlag is raised instead.
            if (parameter != null)
            {
                var window = (Window) parameter;
                window.Close();
                return true;
            }
            CloseWindowFlag = true;
            return true;
        }

        /// <summary>
        /// Read Whether to show and hide according to xml file
        /// </summary>
        private void ReadVisibility()
        {
            // The file name depends on the store type; when no file exists every Show flag keeps
            // its current value.
            var settingfilePath = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            if (!File.Exists(settingfilePath))
            {
                return;
            }
            var xmldoc = new XmlDocument();
            xmldoc.Load(settingfilePath);
            // If the PartnerEdit node is absent, each ReadeAttr call falls back to its default:
            // true for most fields, false for date of birth, anniversary and documents.
            XmlNode xnPartnerEdit = xmldoc.SelectSingleNode("//PartnerEdit");
            ShowAddress = ReadeAttr(xnPartnerEdit, "ShowAddress");
            ShowLicenseNumber = ReadeAttr(xnPartnerEdit, "ShowLicenseNumber");
            ShowDateOfBirth = ReadeAttr(xnPartnerEdit, "ShowDateOfBirth", false);
            ShowAnniversaryDate = ReadeAttr(xnPartnerEdit, "ShowDateOfAnniversary", false);
            ShowPhoneNumber = ReadeAttr(xnPartnerEdit, "ShowPhoneNumber");
            ShowEmailAddress = ReadeAttr(xnPartnerEdit, "ShowEmailAddress");
            // The GST field's visibility is stored under the ShowGstTaxSlabColumn element.
            ShowGstNumber = ReadeAttr(xnPartnerEdit, "ShowGstTaxSlabColumn");
            ShowState = ReadeAttr(xnPartnerEdit, "ShowState");
            ShowPincode = ReadeAttr(xnPartnerEdit, "ShowPincode");
            ShowDocument = ReadeAttr(xnPartnerEdit, "ShowDocument",false);
        }
        private bool _showLicenseNumber = true;
        public bool ShowLicenseNumber
        {
            get { return _showLicenseNumber; }
            set { SetProperty(ref _showLicenseNumber, value); }
        }

        private bool _showDateOfBirth;
        public bool ShowDateOfBirth 
        {
            get { return _showDateOfBirth; }
            set { SetProperty(ref _showDateOfBirth, value); }
        }

        private bool _showAnniversaryDate;
        public bool ShowAnniversaryDate
        {
            get { return _showAnniversaryDate; }
            set { SetProperty(ref _showAnniversaryDate, value); }
        }

        ICommand _documentCommand;
        public ICommand DocumentCommand
        {
            get
            {
                // Created once on first access and reused afterwards.
                if (_documentCommand == null)
                {
                    _documentCommand = new RelayCommand(ExecuteDocumentCommand);
                }
                return _documentCommand;
            }
        }

        private void ExecuteDocumentCommand(object obj)
        {
            UiServices.SetBusyState();
            // For a party not yet saved, Item.Id is still its unsaved value here; Save assigns the
            // Guid later.
            var vm = new DocumentViewerViewModel(DocumentType.Party, Item.Id);
            var window = new DocumentViewer() { DataContext = vm };
            vm.RefrenceId = Item.Id;
            vm.DocumentType = DocumentType.Party;
            vm.OnClose += ViewModel_OnClose;
            window.WindowState = WindowState.Maximized;
            // Shown without blocking; the chosen images arrive later through OnClose.
            window.Show();
        }
        private List<ImageModel> imageModels;
        private void ViewModel_OnClose(List<ImageModel> images)
        {
            // Keeps the last list the viewer returned; Save passes it to NewPartner or
            // ModifyPartner.
            imageModels = images;
        }

        private bool _showAddress = true;
        public bool ShowAddress
        {
            get
            {
                return _showAddress;
            }
            set
            {
                SetProperty(ref _showAddress, value);
            }
        }
        private bool _showPhoneNumber = true;
        public bool ShowPhoneNumber
        {
            get
            {
                return _showPhoneNumber;
            }
            set
            {
                SetProperty(ref _showPhoneNumber, value);
            }
        }
        private bool _showEmailAddress = true;
        public bool ShowEmailAddress
        {
            get
            {
                return _showEmailAddress;
            }
            set
            {
                SetProperty(ref _showEmailAddress, value);
            }
        }
        private bool _showGstNumber = true;
        public bool ShowGstNumber
        {
            get
            {
                return _showGstNumber;
            }
            set
            {
                SetProperty(ref _showGstNumber, value);
            }
        }
        private bool _showState = true;
        public bool ShowState
        {
            get
            {
                return _showState;
            }
            set
            {
                SetProperty(ref _showState, value);
            }
        }
        private bool _showPincode = true;
        public bool ShowPincode
        {
            get
            {
                return _showPincode;
            }
            set
            {
                SetProperty(ref _showPincode, value);
            }
        }
        /// <summary>
        /// Kept as text so Save can reject blank or non-numeric input; starts at "0".
        /// </summary>
        string _openingBalance = "0";
        public string OpeningBalance
        {
            get
            {
                return _openingBalance;
            }
            set
            {
                SetProperty(ref _openingBalance, value);
            }
        }

        /// <summary>
        /// Read attribute of of data
        /// </summary>
        /// <param name="xnPartnerEdit">
        /// Xml node which should be read
        /// </param>
        /// <param name="name">Name of node</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>reutrn boolean which shows whether cetain property is visible or not</returns>
        private bool ReadeAttr(XmlNode xnPartnerEdit, string name, bool defaultValue = true)
        {
            // Looks for a child element with the given name; a null PartnerEdit node or a missing
            // child returns the default.
            XmlNode xn = xnPartnerEdit?.SelectSingleNode(name);
            if (xn == null)
            {
                return defaultValue;
            }
            // The element's visibility attribute must parse as a boolean; Convert.ToBoolean
            // accepts "true" or "false" in any letter case.
            return Convert.ToBoolean(xn.Attributes["visibility"].Value);
        }

        protected override bool OpenSetting(object parameter)
        {
            // The setting editor works on the same Item and is shown modally.
            var vm = new SettingEditPartnerViewModel(Item, true, "Party Setting", _commonFuncDI);
            vm.WindowState = WindowState.Normal;
            var window = new EditItemWindow() { DataContext = vm };
            CommonAldavel.TopMostWindow(window);
            window.ShowDialog();
            // Reads the XML again after the dialog closes, so changed visibility applies to the
            // form already open.
            ReadVisibility();
            return true;
        }

        private Visibility _isPartyIdVisible;

        /// <summary>
        /// Collapsed for new parties and visible for existing ones, as set in the constructor.
        /// </summary>
        public Visibility IsPartyIdVisible
        {
            get { return _isPartyIdVisible;}
            set { SetProperty(ref _isPartyIdVisible, value); }
        }

    }
}
