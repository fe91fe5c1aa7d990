/*
 * Loads a transaction into the edit screen and keeps its header fields in step while the user
 * types. ChangeText sets the screen captions for the current transaction type. OnEdit copies a
 * saved head and its body rows into bindable rows and wires each row's events to the handlers
 * further down. Setters for amounts, cess and insurance check the input, then recompute
 * RemainingBalance or call AddGST. OnEdit raises _isInternalChange, _partyListPreFilled and
 * _showMessage around some assignments and lowers them right after, so those setters run with the
 * flags set only during that assignment.
 */
using BusinessLayer;
using CommonLib;
using EntityLayer;
using Microsoft.Extensions.DependencyInjection;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Aldavel.Service;
using Aldavel.ViewModel.Tables.Edit;
using Aldavel.Model;
using Aldavel.Utility;

namespace Red_Inventory_Management.ViewModel
{
    public partial class EditTransactionViewModel : Aldavel.ViewModel.Tables.Edit.EditTransactionBaseViewModel, INotifyDataErrorInfo, IDisposable
    {

        /// <summary>
        /// Picks ScreenName, PartyType and ReceivedText from _transactionTypes. ReceivedText is
        /// reset to "Received" first, so the Quotation branch and the final else, which don't set
        /// it, show "Received" and not a value left over from an earlier call.
        /// </summary>
        private void ChangeText()
        {
            ReceivedText = "Received";
            if (_transactionTypes == TransactionType.Sale)
            {
                ScreenName = "Sale";
                PartyType = "Party:";
                ReceivedText = "Received";
            }
            else if (_transactionTypes == TransactionType.SaleReturn)
            {
                ScreenName = "Sale Return";
                PartyType = "Party:";
                ReceivedText = "Received";
            }
            else if (_transactionTypes == TransactionType.PurchaseReturn)
            {
                ScreenName = "Purchase Return";
                PartyType = "Party:";
                // Purchase Return, Debit Note, Purchase, Purchase Order and Salary label the
                // payment "Paid"; the sale-side types keep "Received".
                ReceivedText = "Paid";
            }
            else if (_transactionTypes == TransactionType.CreditNote)
            {
                ScreenName = "Credit Note";
                PartyType = "Party:";
                ReceivedText = "Received";
            }
            else if (_transactionTypes == TransactionType.DebitNote)
            {
                ScreenName = "Debit Note";
                PartyType = "Party:";
                ReceivedText = "Paid";
            }
            else if (_transactionTypes == TransactionType.Quotation)
            {
                ScreenName = "Quotation";
                PartyType = "Party:";
                // Only the Quotation branch touches IsSalePurchase; every other type leaves
                // whatever value it already had.
                IsSalePurchase = false;
            }
            else if (_transactionTypes == TransactionType.Purchase)
            {
                ScreenName = "Purchase";
                PartyType = "Party:";
                ReceivedText = "Paid";
            }
            else if (_transactionTypes == TransactionType.PurchaseOrder)
            {
                // Purchase Order and Salary take their caption from the enum member's description
                // through CommonFunc.GetEnumDescription, not from a literal.
                ScreenName = CommonFunc.GetEnumDescription(_transactionTypes);
                PartyType = "Party:";
                ReceivedText = "Paid";
            }
            else if (_transactionTypes == TransactionType.Salary)
            {
                ScreenName = CommonFunc.GetEnumDescription(_transactionTypes);
                // Salary is the only type whose counterparty is labelled as an employee.
                PartyType = "Employee:";
                ReceivedText = "Paid";
            }
            else
            {
                // Any type not listed above, Bill Of Material for example, shows the raw enum
                // member name as its caption.
                ScreenName = _transactionTypes.ToString();
                PartyType = "Party:";
            }
        }


        /// <summary>
        /// The setter calls SetIsEditedValue(true) after SetProperty on every assignment, even one
        /// that stores the same value. OnEdit assigns this during loading, which is why it clears
        /// the edited flag at the end.
        /// </summary>
        public string SelectedPaymentType
        {
            get { return _selectedPaymentType; }
            set
            {
                SetProperty(ref _selectedPaymentType, value);
                SetIsEditedValue(true);
            }
        }

        public string SelectedPaymentTypeSecond
        {
            get { return _selectedPaymentTypeSecond; }
            set
            {
                SetProperty(ref _selectedPaymentTypeSecond, value);
                SetIsEditedValue(true);
            }
        }


        /// <summary>
        /// The default payment and header discount settings also mark the form as edited each time
        /// they are set.
        /// </summary>
        public string DefaultPaymentType
        {
            get { return _defaultPaymentType; }
            set { SetProperty(ref _defaultPaymentType, value); SetIsEditedValue(true); }
        }

        public string DefaultHeaderDiscountType
        {
            get { return _defaultHeaderDiscountType; }
            set { SetProperty(ref _defaultHeaderDiscountType, value); SetIsEditedValue(true); }
        }

        public bool ShowPaymentType
        {
            get { return _showPaymentType; }
            set { SetProperty(ref _showPaymentType, value); SetIsEditedValue(true); }
        }

        /// <summary>
        /// For a saved transaction (Item.Head.Id not empty), the setter refuses the SELECT_TEXT
        /// placeholder when all of these hold: no partner is selected, the type is not Bill Of
        /// Material, and GST is included ("Yes"). It then shows an alert and returns without
        /// storing, so the earlier state stays selected. Exceptions are logged by stack trace and
        /// then swallowed.
        /// </summary>
        public string SelectedState
        {
            get { return _selectedState; }
            set
            {
                try
                {
                    if (!String.IsNullOrEmpty(Item.Head.Id))
                    {
                        if (value == SELECT_TEXT && SelectedPartner == null
                        && _transactionTypes != TransactionType.BillOfMaterial
                        && _gstIncluded == "Yes")
                        {
                            NotificationProvider
                             .Alert(Common.CommonInfo.Caption, "State is Compulsory.");
                            return;
                        }
                    }
                    SetProperty(ref _selectedState, value);
                    // Only a name that is a key of GetAllStates updates PartyStatecode and reruns
                    // the company-state check. The placeholder and unknown names are still stored,
                    // but they leave the previous state code in place.
                    if (CommonFunc.GetAllStates().Keys.Contains(value))
                    {
                        PartyStatecode = CommonFunc.GetStateCodeByName(value);
                        IsClientHasSameStateAsCompany(_partyStatecode);
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace);
                }
            }
        }


        public List<string> StateListCustom
        {
            get { return _stateListCustom; }
            set { SetProperty(ref _stateListCustom, value); }
        }

        public bool ShowDueDate
        {
            get { return _showDueDate; }
            set { SetProperty(ref _showDueDate, value); }
        }

        /// <summary>
        /// The raw text is stored before it is checked, so invalid input stays in the field with an
        /// error shown while RemainingBalance keeps its old value. Example: FinalPrice 1000,
        /// ReceivedAmount "600" and this value "250" give RemainingBalance 1000 - 600 - 250 = 150.
        /// A received amount that fails to parse counts as 0.
        /// </summary>
        public string SecondPaymentAmount
        {
            get { return _secondPaymentAmount; }
            set
            {
                try
                {
                    SetProperty(ref _secondPaymentAmount, value);
                    if (!CommonFunc.IsValidDecimal(_secondPaymentAmount, out var valueReturn))
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Only decimal value allowed.");
                        return;
                    }
                    else
                    {
                        decimal.TryParse(_secondPaymentAmount, out decimal secondPaymentAmount);
                        decimal.TryParse(_receivedAmount, out decimal receivedAmount);
                        RemainingBalance = FinalPrice - receivedAmount - secondPaymentAmount;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace, ex);
                }
            }
        }
        /// <summary>
        /// Same flow as SecondPaymentAmount, except the received amount comes from IsValidDecimal's
        /// output and only the second amount is re-parsed. With FinalPrice 500, "500" received and
        /// no second payment, the balance is 0.
        /// </summary>
        public string ReceivedAmount
        {
            get { return _receivedAmount; }
            set
            {
                try
                {
                    SetProperty(ref _receivedAmount, value);
                    if (!CommonFunc.IsValidDecimal(_receivedAmount, out var valueReturn))
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Only decimal value allowed.");
                        return;
                    }
                    else
                    {
                        decimal.TryParse(_secondPaymentAmount, out decimal secondPaymentAmount);
                        RemainingBalance = FinalPrice - valueReturn - secondPaymentAmount;
                    }


                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace, ex);
                }
            }
        }

        /// <summary>
        /// Written only by the two payment setters. Nothing here clamps it, so payments above
        /// FinalPrice leave a negative balance.
        /// </summary>
        public decimal RemainingBalance
        {
            get { return _remainingBalance; }
            set { SetProperty(ref _remainingBalance, value); }
        }

        public string TotalQuantity
        {
            get { return _totalQuantity; }
            set { SetProperty(ref _totalQuantity, value); }
        }

        public List<string> PaymentTypeList
        {
            get; set;
        }

       

        /// <summary>
        /// True for a transaction that already has a stored Id, meaning the screen is editing and
        /// not creating.
        /// </summary>
        private bool IsEdit()
        {
            return !String.IsNullOrEmpty(Item.Head.Id);
        }

        /// <summary>
        /// The value is stored and AddGST rerun only when it parses as a decimal. Invalid text
        /// shows an error and leaves the previous CESS1 in place. CESS2 below stores any text and
        /// calls AddGST each time.
        /// </summary>
        public string CESS1
        {
            get { return _CESS1; }
            set
            {
                try
                {
                    if (CommonFunc.IsValidDecimal(value, out var cess1))
                    {
                        SetProperty(ref _CESS1, value);
                        AddGST();
                    }
                    else
                    {
                        NotificationProvider.Error(Common.CommonInfo.Caption, "Please enter vaild decimal value.");
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace, ex);

                }


            }
        }

        /// <summary>
        /// Caption texts for optional header fields. Unlike the payment settings, these setters
        /// don't mark the form as edited.
        /// </summary>
        public string CESS3_Text
        {
            get { return _cess3_Text; }
            set { SetProperty(ref _cess3_Text, value); }
        }


        public string CESS1_Text
        {
            get { return _cess1_Text; }
            set { SetProperty(ref _cess1_Text, value); }
        }

        public string Description_Text
        {
            get { return _descriptionText; }
            set { SetProperty(ref _descriptionText, value); }
        }
        public string AdCess_Text
        {
            get { return _adCess_Text; }
            set { SetProperty(ref _adCess_Text, value); }
        }

        public string CESS2_Text
        {
            get { return _cess2_Text; }
            set { SetProperty(ref _cess2_Text, value); }
        }

        public string Insurance_Text
        {
            get { return _insurance_Text; }
            set { SetProperty(ref _insurance_Text, value); }
        }




        public string WorkOrderNumberText
        {
            get { return _workOrderNumberText; }
            set { SetProperty(ref _workOrderNumberText, value); }
        }

        public string ShipToNameText
        {
            get { return _shipToNameText; }
            set { SetProperty(ref _shipToNameText, value); }
        }

        public string ShipToAddressText
        {
            get { return _shipToAddressText; }
            set { SetProperty(ref _shipToAddressText, value); }
        }

        /// <summary>
        /// Turning this on copies the selected partner's address into ShippedToAddress, or null
        /// when no partner is chosen. Turning it off clears the address to an empty string.
        /// </summary>
        public bool SameAsBillTo
        {
            get { return _sameAsBillTo; }
            set
            {
                SetProperty(ref _sameAsBillTo, value);
                if (value)
                {
                    ShippedToAddress = SelectedPartner?.Address;
                }
                else
                {
                    ShippedToAddress = "";
                }
            }
        }

        public string ReferenceNumberText
        {
            get { return _referenceNumberText; }
            set { SetProperty(ref _referenceNumberText, value); }
        }

        public string VehicleNumberNumber
        {
            get { return _vehicleNumberNumberText; }
            set { SetProperty(ref _vehicleNumberNumberText, value); }
        }

        public string DispatchFromText
        {
            get { return _dispatchFromText; }
            set { SetProperty(ref _dispatchFromText, value); }
        }

        /// <summary>
        /// Checked like CESS1. A value that starts with "." is then rewritten in the backing field,
        /// so ".5" becomes "0.5" before AddGST runs. That rewrite bypasses SetProperty, so no
        /// change notification is raised for the corrected text.
        /// </summary>
        public string Insurance
        {
            get { return _insurance; }
            set
            {
                try
                {
                    if (CommonFunc.IsValidDecimal(value, out var insurance))
                    {
                        SetProperty(ref _insurance, value);
                        if (_insurance.StartsWith("."))
                        {
                            _insurance = "0" + _insurance;
                        }
                        AddGST();
                    }
                    else
                    {
                        NotificationProvider.Error("Aldavel", "Please enter vaild decimal value.");
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex.StackTrace, ex);
                }

            }
        }

        /// <summary>
        /// OnEdit loads this directly from the saved head. Nothing in these setters derives it.
        /// </summary>
        public decimal InsuranceAmount
        {
            get { return _insuranceAmount; }
            set { SetProperty(ref _insuranceAmount, value); }
        }

        /// <summary>
        /// Stores any text without checking it and then recalculates GST through AddGST.
        /// </summary>
        public string CESS2
        {
            get { return _CESS2; }
            set
            {
                SetProperty(ref _CESS2, value);
                AddGST();
            }
        }

        public string Transporter
        {
            get { return _transporter; }
            set { SetProperty(ref _transporter, value); }
        }

        public string PlaceOfSupply
        {
            get { return _placeOfSupply; }
            set { SetProperty(ref _placeOfSupply, value); }
        }


        /// <summary>
        /// Assigned from the saved head in OnEdit. Unlike the payment fields, it does not mark the
        /// form as edited.
        /// </summary>
        public DateTime DateAndTimeOfSupply
        {
            get { return _dateAndTimeOfSupply; }
            set
            {
                SetProperty(ref _dateAndTimeOfSupply, value);

            }
        }

        public DateTime OrderDate
        {
            get { return _orderDate; }
            set { SetProperty(ref _orderDate, value); }
        }

        public string NameOfReceiver
        {
            get { return _nameOfReceiver; }
            set { SetProperty(ref _nameOfReceiver, value); }
        }

        /// <summary>
        /// Fills the screen from Item and, when present, from _transactionHeadNBodyReturn. The
        /// order matters: the rows and GST split come first, the header fields follow through their
        /// setters (several of which rerun AddGST or the balance), and the edited flag is cleared
        /// last so that loading does not count as a user change.
        /// </summary>
        private void OnEdit()
        {
            // Shows the busy indicator while the rows and fields are filled.
            UiServices.SetBusyState();
            // _isInternalChange is raised only for this one assignment and lowered right after it.
            _isInternalChange = true;
            UseWeightForMultiplicationPerTransaction =
             Item.Head.UseWeightForMultiplication.GetValueOrDefault();
            _isInternalChange = false;
            // EditingStart stays true during loading and is reset near the end. The returned-pair
            // branch lowers it early.
            EditedValue = true;
            EditingStart = true;
            // _showMessage is off only while SelectPaymentMode is assigned. Bill Of Material has
            // no payment mode, so it skips that assignment.
            _showMessage = false;
            if (_transactionTypes != TransactionType.BillOfMaterial)
            {
                SelectPaymentMode = Item.Head.InvoiceType.ToString();
            }

            _showMessage = true;
            // With neither a returned head/body pair nor a head Id there are no rows to load, so
            // the method stops here and none of the fields below are set.
            if (_transactionHeadNBodyReturn == null && Item.Head.Id == null)
            {
                return;
            }
            List<TransactionBodyListEntity> transactionBodyList = null;
            // Rows come from the store by head Id for a normal edit. Otherwise they come from the
            // returned pair, whose head, when present, also overrides the invoice date and number.
            if (_transactionHeadNBodyReturn == null)
            {
                transactionBodyList = _manageTransactions.ListBody(Item.Head.Id);
            }
            else
            {
                EditingStart = false;
                transactionBodyList = _transactionHeadNBodyReturn.TransactionBodyListEntity;
                if (_transactionHeadNBodyReturn.TransactionHeadListEntity != null)
                {
                    Item.Head.InvoiceDate = _transactionHeadNBodyReturn.TransactionHeadListEntity.Head.InvoiceDate;
                    Item.Head.InvoiceNumber = _transactionHeadNBodyReturn.TransactionHeadListEntity.Head.InvoiceNumber;
                }
            }
            // A stored SGST or CGST of 0 is taken as half of GST. Example: GST 18 with both stored
            // as 0 gives SGST 9 and CGST 9, while a stored SGST of 12 is kept as 12.
            if (ShowGstTaxSlabColumn)
            {
                GST = Item.Head.GST;
                if (Item.Head.SGST == 0)
                {
                    SGST = GST / 2;
                }
                else
                {
                    SGST = Item.Head.SGST;
                }
                if (Item.Head.CGST == 0)
                {
                    CGST = GST / 2;
                }
                else
                {
                    CGST = Item.Head.CGST;
                }
            }
            // Any GST shows the GST section for now. MarkNShowGST is later overwritten from
            // Item.Head.MarkForGST.
            if (GST > 0)
            {
                MarkNShowGST = true;
                EditedValue = true;
            }
            SelectPriceCategory = Item.Head.PriceCategory.ToString();

            int index = 0;
            // Rows are ordered by their saved Body.Index and then renumbered from 0 with no gaps.
            // Saved indexes 2, 5 and 9 become 0, 1 and 2.
            transactionBodyList = transactionBodyList.OrderBy(x => x.Body.Index).ToList();

            foreach (var transactionBodyEntity in transactionBodyList)
            {
                // ActivatorUtilities builds each row, resolving any other constructor parameters
                // from _serviceProvider. Blank rows also pass MarkNShowGST, and these loaded rows
                // do not.
                var bindableList = ActivatorUtilities.CreateInstance<BindableTransactionBodyListEntity>(_serviceProvider,
                    transactionBodyEntity, _transactionTypes, _defaultValueForDecimalPlaces);
                bindableList.Index = index;
                bindableList.ShowAmountAfterDiscount = _showAmountAfterDiscount;
              
                bindableList.OnSave += BindableList_OnSave;
                bindableList.OnDelete += BindableList_OnDelete;
                bindableList.UseLastPrice = _useLastPrice;
                bindableList.PartnerId = Item.Head.PartnerId;
                bindableList.DefaultValueForQuantity = _defaultValueForQuantity;
                bindableList.DefaultValueForDivide = _defaultValueForDivideBy;
                bindableList.OnMoveToNextRow += BindableList_OnMoveToNextRow;
                bindableList.UseFirstProductDiscountForAll = _useFirstProductDiscountForAll;
                bindableList.DiscountType = _defaultHeaderDiscountType;
                // A normal edit appends rows. With a returned pair, Insert(index) puts the loaded
                // rows at positions 0..n-1, ahead of any rows already in the grid.
                if (_transactionHeadNBodyReturn == null)
                {

                    TransactionBody.Add(bindableList);
                }
                else
                {
                    TransactionBody.Insert(index, bindableList);
                }
              
                // Loaded rows are wired for quantity, save, delete and next-row events only. Blank
                // rows also get the last-price, price and only-quantity events and are initialised
                // with Init.
                bindableList.OnUpdateQuantity += BindableList_OnUpdateQuantity;
                // A per-transaction weight setting, when it has a value, takes precedence over the
                // global _useWeightForMultiplication. When it is null, the global setting applies.
                bindableList.UseWeightForMultiplication = !_useWeightForMultiplicationPerTransaction.HasValue
                     ? _useWeightForMultiplication : _useWeightForMultiplicationPerTransaction.GetValueOrDefault();

                bindableList.ParentDataContext = this;
                index++;
            }

            // A saved transaction keeps its receipt number, so the field is locked.
            IsReceiptNumberReadOnly = true;
            GSTNumber = GetGSTNumber();
            AdhaarNumber = GetAadhaarNumber();
            if (_transactionTypes != TransactionType.BillOfMaterial)
            {
                // The linked partner's name wins over the name typed on the head. Bill Of Material
                // has no party, so it skips this.
                PartyName = Item.Partner != null ? Item.Partner?.Name : Item.Head.PartyName;
            }
            SelectedPartner = Item.Partner;
            PartyStatecode = Item.Partner?.StateCode;
            VehicleNumber = Item.Head.VehicleNumber;
            Description = Item.Head.Description;
            EWayBillNumber = Item.Head.EWayBillNumber;

            OrderDate = Item.Head.OrderDate.GetValueOrDefault();
            NameOfReceiver = Item.Head.NameOfReceiver;
            ReceiptNumber = Item.Head.ReceiptNumber;
            // Values are rounded to two places and passed through the cess setters, so AddGST runs
            // for each. A value such as 2.5 becomes "2.5".
            CESS1 = Math.Round(Item.Head.CESS1.GetValueOrDefault(), 2).ToString();
            CESS2 = Math.Round(Item.Head.CESS2.GetValueOrDefault(), 2).ToString();
            Transporter = Item.Head.Transporter;
            PlaceOfSupply = Item.Head.PlaceOfSupply;
            DateAndTimeOfSupply = Item.Head.DateAndTimeOfSupply.GetValueOrDefault();
            // _partyListPreFilled is raised only while DispatchFrom is assigned.
            _partyListPreFilled = true;
            DispatchFrom = Item.Head.DispatchFrom;
            _partyListPreFilled = false;
            MarkNShowGST = Item.Head.MarkForGST;
            // GstIncluded is the "Yes"/"No" text form of MarkForGST. SelectedState reads
            // _gstIncluded when it checks whether a state is required.
            if (MarkNShowGST)
            {
                GstIncluded = "Yes";
            }
            else
            {
                GstIncluded = "No";
            }
            // Both flags are raised only while ShippedToName is assigned, then lowered in reverse
            // order.
            _isInternalChange = true;
            _partyListPreFilled = true;
            ShippedToName = Item.Head.ShippedToName;
            _partyListPreFilled = false;
            _isInternalChange = false;
            // The shipper and dispatcher selections are rebuilt from the stored names and ids.
            // They are not looked up in the party lists.
            SelectedShipperParty = new CustomList<string, string>() { DisplayName = ShippedToName, Value = Item.Head.ShippedToId };
            SelectedDispatchParty = new CustomList<string, string>() { DisplayName = DispatchFrom, Value = Item.Head.DispatcherId };
            // The company-state comparison runs here only when GST is shown. Otherwise it runs
            // later only if SelectedState matches a known state.
            if (MarkNShowGST)
            {
                IsClientHasSameStateAsCompany(PartyStatecode);
            }
            InvoiceNumber = Item.Head.InvoiceNumber;
            SelectedBody = TransactionBody.FirstOrDefault();
            SelectDiscountType = Item.Head.DiscountType.ToString();
            // "f2" fixes two decimals, so a discount of 12.5 shows as "12.50".
            DiscountOnTotal = Item.Head.DiscountOnTotal.ToString("f2").ToString();
            ShippedToAddress = Item.Head.ShippedToAddress;
            // Insurance goes through its setter, which checks the value, prefixes a leading "."
            // with "0" and reruns AddGST.
            Insurance = Convert
                .ToString(Math.Round(Item.Head.InsurancePercent.GetValueOrDefault(), 2));
            InsuranceAmount = Item.Head.InsuranceAmount.GetValueOrDefault();
            PhoneNumber = Item.Head.PhoneNumber;
            // Setting this recomputes RemainingBalance from FinalPrice and whatever second amount
            // is stored at this moment. The async second amount below recomputes it again when it
            // arrives.
            ReceivedAmount = Convert
            .ToString(Math.Round(Item.Head.ReceivedAmount.GetValueOrDefault(), 2));
            SelectedPaymentType = Item.Head.PaymentType.ToString();
            SelectedPaymentTypeSecond = Item.Head.SecondPaymentType.ToString();
            // The second payment amount is fetched without waiting. Its result goes through the
            // SecondPaymentAmount setter, which updates the balance. Errors are dropped by the
            // empty handler.
            GetSecondPaymentAmount().FireAndForget(result =>
            {
                SecondPaymentAmount = result;
            }, ex =>
            {

            });
            UnitOfManufacture = Math.Round(Item.Head.UnitofManufacture.GetValueOrDefault(), 2).ToString();
            ProductName = Item.Head.ProductName;
            ProductId = Item.Head.ProductId;
            ReferenceNumber = Item.Head.ReferenceNumber;
            DueDate = Item.Head.DueDate;
            // A stored value shorter than three characters is treated as a state code and mapped
            // to its name. A longer one is used as the name itself.
            if (!String.IsNullOrEmpty(Item.Head.StateCode))
            {
                if (Item.Head.StateCode.Length < 3)
                {
                    var stateName = CommonFunc.GetStateNameByValue(Item.Head.StateCode);
                    SelectedState = stateName;
                }
                else
                {
                    SelectedState = Item.Head.StateCode;
                }
            }
            else
            {
                // With no stored state, the placeholder is selected when StateListCustom contains
                // it, and null when it doesn't.
                SelectedState = StateListCustom
                .Where(x => x == SELECT_TEXT)
                .FirstOrDefault();
            }
            // RoundOff is set only when the stored value is non-zero in either direction. A zero
            // leaves the field as it was.
            if (Math.Abs(Item.Head.RoundOff.GetValueOrDefault()) > 0)
            {
                RoundOff = Item.Head.RoundOff.ToString();
            }

            // Authentication shows when either number is stored. When both are stored, Aadhaar is
            // the one selected.
            if (!String.IsNullOrEmpty(Item.Head.AdhaarNumber)
                || !String.IsNullOrEmpty(Item.Head.GSTNumber))
            {
                ShowAuthentication = true;
            }
            else
            {
                ShowAuthentication = false;
            }
            if (!String.IsNullOrEmpty(Item.Head.AdhaarNumber))
            {
                SelectedAuthentication = AuthenticationEnum.AadhaarNumber.ToString();
            }
            else if (!String.IsNullOrEmpty(Item.Head.GSTNumber))
            {
                SelectedAuthentication = AuthenticationEnum.GSTNumber.ToString();
            }
            WorkOrderNumber = Item.Head.WorkOrderNumber;
            // PartyText is assigned with _partyListPreFilled raised. It falls back to
            // Item.PartyName when no partner is linked.
            _partyListPreFilled = true;
            PartyText = SelectedPartner != null
                ? SelectedPartner.Name : Item.PartyName;
            _partyListPreFilled = false;
            Address = Item.Partner != null ? Item.Partner.Address : Item.Head.Address;
            // Clears the edited flag set by the payment and discount setters during loading. The
            // screen then counts as unchanged until the user edits it.
            SetIsEditedValue(false);
            EditingStart = false;
            IsCancelledInvoice = Item.Head.IsCancelledInvoice.GetValueOrDefault();
            // The button caption toggles between cancelling and undoing according to the loaded
            // cancel state.
            CancellContent = _isCancelledInvoice ? "Undo Cancell" : "Cancell";

            // Once an e-way bill number exists, the product name column becomes read-only.
            IseWayBillGenerated = !String.IsNullOrEmpty(Item.Head.EWayBillNumber);
            NameColumnIsReadOnly = IseWayBillGenerated;
            TotalNonTaxableAmountVisibility = _nonTaxableAmountTotal > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (!string.IsNullOrEmpty(Item.Head.Address))
            {
                ShowAddress = true;
            }
        }

        /// <summary>
        /// Returns "" when the second payment is hidden. Otherwise it parses
        /// _selectedPaymentTypeSecond as a PaymentType; Enum.Parse throws on a name that isn't a
        /// member. It then looks up heads by payment type, receipt number, date and payment
        /// transaction id, and returns the first head's TotalPrice as text, or "" when there is
        /// none.
        /// </summary>
        private async Task<string> GetSecondPaymentAmount()
        {
            if (!_showSecondPayment)
            {
                return "";
            }
            var paymentType = (PaymentType)Enum.Parse(typeof(PaymentType), _selectedPaymentTypeSecond);
            var transactionHeads = await _manageTransactions.ListHeadByPaymentDetailsAsync(paymentType, Item.Head.ReceiptNumber,
            Item.Head.Date, Item.Head.PaymentTransactionId);
            if (transactionHeads.FirstOrDefault() != null)
            {
                var amount = transactionHeads.FirstOrDefault().Head.TotalPrice.ToString();
                return amount;
            }
            return "";
        }

        /// <summary>
        /// The partner's number wins when it has non-blank text, and it is trimmed. Otherwise the
        /// head's non-empty number is trimmed. When neither has one, the head's value is returned
        /// as is, which is null or empty.
        /// </summary>
        private string GetAadhaarNumber()
        {
            if (Item.Partner != null
               && !string.IsNullOrEmpty(Item.Partner.AdhaarNumber)
               && !string.IsNullOrWhiteSpace(Item.Partner.AdhaarNumber))
                return Item.Partner.AdhaarNumber.Trim();
            else if (!String.IsNullOrEmpty(Item.Head.AdhaarNumber))
                return Item.Head.AdhaarNumber.Trim();
            else
                return Item.Head.AdhaarNumber; ;
        }

        /// <summary>
        /// Same precedence as the Aadhaar lookup. A partner whose GST number is whitespace only
        /// falls back to the head's number.
        /// </summary>
        private string GetGSTNumber()
        {
            if (Item.Partner != null
               && !string.IsNullOrEmpty(Item.Partner.GSTNumber)
               && !string.IsNullOrWhiteSpace(Item.Partner.GSTNumber))
                return Item.Partner.GSTNumber.Trim();
            else if (!String.IsNullOrEmpty(Item.Head.GSTNumber))
                return Item.Head.GSTNumber.Trim();
            else
                return Item.Head.GSTNumber;
        }

        /// <summary>
        /// The setter only stores the value and raises no change notification, unlike the
        /// SetProperty-based properties here.
        /// </summary>
        public string ReceivedText
        {
            get { return _receivedText; }
            set { _receivedText = value; }
        }

        /// <summary>
        /// Passes the row to DeleteRow. Any exception is logged by stack trace and not rethrown, so
        /// the grid event never sees a failure.
        /// </summary>
        private void BindableList_OnDelete(BindableTransactionBodyBaseListEntity row)
        {
            try
            {
                DeleteRow(row);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        public string LastPriceText
        {
            get { return _lastPriceText; }
            set
            {
                SetProperty(ref _lastPriceText, value);
            }
        }

        public string AveragePurchasePriceText
        {
            get { return _averagePurchasePriceText; }
            set
            {
                SetProperty(ref _averagePurchasePriceText, value);
            }
        }

        public bool ShowComponentsOf
        {
            get { return _showComponentsOf; }
            set { SetProperty(ref _showComponentsOf, value); }
        }

        public bool ShowUnitOfManufacture
        {
            get { return _showUnitOfManufacture; }
            set { SetProperty(ref _showUnitOfManufacture, value); }
        }

        /// <summary>
        /// Appends `rows` empty rows to TransactionBody, numbering them on from the current count.
        /// With three rows present and rows = 2, the new rows get indexes 3 and 4. Zero or negative
        /// adds nothing.
        /// </summary>
        private void GenerateBlankRowForGrid(int rows)
        {
            int serialNumberIndex = 0;
            serialNumberIndex = TransactionBody.Count;
            for (var i = 0; i < rows; i++)
            {
                // Each blank row gets an empty product and body, both set to tax slab Tax0.
                var transactionBodyListEntity = new TransactionBodyListEntity();
                transactionBodyListEntity.Product = new ProductEntity();
                transactionBodyListEntity.Product.GSTTaxSlab = GSTTaxSlabEnum.Tax0;
                transactionBodyListEntity.Body = new TransactionBodyEntity();
                transactionBodyListEntity.Body.GSTTaxSlab = GSTTaxSlabEnum.Tax0;
                var bindableTransactionBody = ActivatorUtilities.CreateInstance<BindableTransactionBodyListEntity>(_serviceProvider,
                    transactionBodyListEntity, _transactionTypes, MarkNShowGST, _defaultValueForDecimalPlaces);
                bindableTransactionBody.Index = serialNumberIndex++;
                
                bindableTransactionBody.ShowAmountAfterDiscount = _showAmountAfterDiscount;
                bindableTransactionBody.GetLastPriceDlg
                    += BindableList_GetLastPriceDlg;
                bindableTransactionBody.OnSave += BindableList_OnSave;
                bindableTransactionBody.OnDelete += BindableList_OnDelete;
                bindableTransactionBody.UseLastPrice = _useLastPrice;
                // Rows pick up the partner selected at creation time, or null when none is chosen.
                bindableTransactionBody.PartnerId = _selectedPartner != null ? _selectedPartner.Id : null;
                bindableTransactionBody.DefaultValueForQuantity = _defaultValueForQuantity;
                bindableTransactionBody.DefaultValueForDivide = _defaultValueForDivideBy;
                bindableTransactionBody.OnMoveToNextRow += BindableList_OnMoveToNextRow;
                bindableTransactionBody.UseFirstProductDiscountForAll = _useFirstProductDiscountForAll;
                bindableTransactionBody.OnUpdatePrice += BindableList_OnUpdatePrice;
                bindableTransactionBody.OnUpdateOnlyQuantity += BindableList_OnUpdateOnlyQuantity;
                bindableTransactionBody.DiscountType = _defaultHeaderDiscountType;
                bindableTransactionBody.IsKeyboardBased = IsKeyboardBased;
                bindableTransactionBody.IsMouseBased = IsMouseBased;
                bindableTransactionBody.UseWeightForMultiplication = _useWeightForMultiplication;
                bindableTransactionBody.ParentDataContext = this;
                // Whether tax is included in both the sell price and the cost price follows the
                // single _newProductWithTax setting.
                bindableTransactionBody.IsTaxIncludedInSellPrice = _newProductWithTax;
                bindableTransactionBody.IsTaxIncludedInCostPrice = _newProductWithTax;
                // Init runs after every option is set and before the row joins the grid.
                bindableTransactionBody.Init();
                TransactionBody.Add(bindableTransactionBody);
                // The quantity handler is subscribed only after the row is in TransactionBody.
                bindableTransactionBody.OnUpdateQuantity += BindableList_OnUpdateQuantity;
            }
        }

     

        /// <summary>
        /// Both this handler and the price handler below only set _updateAveragePrice. Whatever
        /// reads that flag decides what to recompute.
        /// </summary>
        private void BindableList_OnUpdateOnlyQuantity()
        {
            _updateAveragePrice = true;
        }

        private void BindableList_OnUpdatePrice()
        {
            _updateAveragePrice = true;
        }
            
        /// <summary>
        /// Moves to the next row through NextRow(true). Failures are logged and swallowed.
        /// </summary>
        private void BindableList_OnMoveToNextRow()
        {
            try
            {
                NextRow(true);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// A save from a row calls Save(true). Any exception is logged by stack trace only.
        /// </summary>
        private void BindableList_OnSave()
        {
            try
            {
                Save(true);
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing unless a product id or name is given, the head is a Sale and a partner is
        /// selected. The average purchase price comes from the first product returned for the id,
        /// rounded to two places.
        /// </summary>
        private void BindableList_GetLastPriceDlg(string productId, string productName)
        {
            try
            {

                if (String.IsNullOrEmpty(productId)
                    && String.IsNullOrEmpty(productName))
                {
                    return;
                }
                if (Item.Head.TransactionType == TransactionType.Sale)
                {
                    var lastPriceHelper = new LastPrice(_manageTransactions);
                    if (_selectedPartner != null)
                    {
                        if (_showAveragePurchasePrice)
                        {
                            var products = _manageProducts.GetProductById(productId);
                            var product = products
                                .FirstOrDefault();
                            var averagePurchasePrice = "(Average Purchase Price :"
                                + Math.Round(product.AverageCostPrice.GetValueOrDefault(), 2)
                                + ")";
                            AveragePurchasePriceText = averagePurchasePrice;
                        }

                        // The last sold price for this partner and product is fetched without
                        // waiting. A price above 0 names the batch and price. Otherwise the text
                        // says no last price is set, and errors are ignored.
                        if (_showLastSoldPrice)
                        {
                            lastPriceHelper.GetLastPrice(productId, productName, _selectedPartner.Id, _receiptNumber)
                                           .FireAndForget(lastPrice =>
                                           {
                                               var discount = lastPrice.Discount;
                                               var batchNumber = lastPrice.BatchNumber;
                                               if (lastPrice.Price > 0)
                                               {
                                                   LastPriceText = productName
                                                       + " with batch number " + lastPrice.BatchNumber
                                                       + " last sold price " + lastPrice.Price.ToString() + ".";
                                               }
                                               else
                                               {
                                                   LastPriceText = "No Last Price Set for " + productName + "..";
                                               }
                                           }, error =>
                                           {

                                           });
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }

        }

        /// <summary>
        /// Multi-user mode is enabled only by the exact config text "true". In that mode, a new
        /// head (Id "0" or empty) asks the store for the next number for its type, while a saved
        /// head keeps its own number. In any other mode the synchronous overload computes the
        /// number.
        /// </summary>
        private async Task<string> GenerateReceiptNumber()
        {
            if (_fileConfig.IsMultiUser == "true")
            {
                if (Item.Head.Id == "0" || String.IsNullOrEmpty(Item.Head.Id))
                {
                    return await _manageTransactions.NextReceiptNumberAsync(Item.Head.TransactionType);
                }
                else
                {
                    return Item.Head.ReceiptNumber;
                }
            }
            else
            {
                return GenerateReceiptNumber(Item.Head.TransactionType);
            }
        }
    }
}
