/*
 * Keeps the transaction grid's row selection, its running totals and the party details in step
 * with what the user enters. When the body collection changes, OnCollectionChanged keeps spare
 * blank rows in the grid. It then has GetDiscountSum add up prices, discounts and service versus
 * product shares, sets TotalPrice and TotalDiscount, and calls AddGST, which derives GST, CESS,
 * insurance, FinalPrice, RoundOff and RemainingBalance. The RoundOff setter then adds the
 * round-off to FinalPrice, and setting GSTNumber can look up the party's state through the online
 * GSTIN search. While EditingStart is true, none of these recalculations run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using EntityLayer;
using DevExpress.Mvvm.Native;
using GSTRAPI;
using GSTRAPI.GSTIN;
using CommonLib;
using static CommonLib.CommonFunc;
using System.Diagnostics;
using System.Windows.Forms;
using Aldavel.Service;
using EntityLayer.ListEntity;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Tables.Edit;

namespace Red_Inventory_Management.ViewModel
{
  public partial class EditTransactionViewModel : EditTransactionBaseViewModel, INotifyDataErrorInfo, IDisposable
  {
    /// <summary>
    /// Picks the row that becomes selected. For a row with no product, it finds the first empty row
    /// after the last filled one and, unless a barcode reader is in use, opens the product picker
    /// there. Each batch the picker returns goes into the next empty row, and blank rows are added
    /// when the grid runs out.
    /// </summary>
    private void SelectBody(BindableTransactionBodyListEntity value)
    {
      UiServices.SetBusyState();

      // Once an e-way bill has been generated, choosing a row with an empty Name does nothing and
      // the current selection stays.
      if (IseWayBillGenerated && value != null && string.IsNullOrEmpty(value.Name))
        return;

      _alreadyAskedStateForSelection = false;

      if (value != null && string.IsNullOrEmpty(value.ProductName))
      {
        // GetLastFilledRow gives -1 when no row has a product, so GetNextRow then starts looking
        // at index 0.
        int lastFilledRowIndex = GetLastFilledRow();
        BindableTransactionBodyListEntity nextTransaction = GetNextRow(lastFilledRowIndex);
        if (nextTransaction != null)
        {
          List<ProductBatchNumberListEntity> ProductBatch_Id = null;

          // When the barcode reader is used, ProductBatch_Id stays null and the batch loop below
          // is skipped.
          if (!_useBarCodeReader)
            ProductBatch_Id = nextTransaction.OpenProductList(_lastDiscount, null);

          if (!string.IsNullOrEmpty(nextTransaction.ProductName))
            SetProperty(ref _selectedBody, nextTransaction);
          else
            SetProperty(ref _selectedBody, value);
          if (ProductBatch_Id != null)
          {
            int i = ProductBatch_Id.Count;
            int j = 0;

            foreach (var productbatchnumber in ProductBatch_Id)
            {
              j = j + 1;
              lastFilledRowIndex = GetLastFilledRow();
              // When the last filled row is the final row of the grid, 15 blank rows are appended
              // so that an empty row exists after it for the next batch.
              if (lastFilledRowIndex == TransactionBody.Count - 1)
              {
                this.GenerateBlankRowForGrid(15);
              }
              nextTransaction = GetNextRow(lastFilledRowIndex);
              // This is true for every batch except the last. With 3 batches, j = 1 and j = 2 give
              // true and j = 3 gives false.
              bool isMoreThenOneSelected = j < i ? true : false;
              nextTransaction.OpenProductList(_lastDiscount, productbatchnumber, isMoreThenOneSelected);

              if (!string.IsNullOrEmpty(nextTransaction.ProductName))
                SetProperty(ref _selectedBody, nextTransaction);
              else
                SetProperty(ref _selectedBody, value);
            }
          }
        }
      }
      else
      {
        if (value != null)
        {
          // The row is looked up again by Index in TransactionBody, so the selection holds the
          // collection's own element and not the object that was passed in.
          BindableTransactionBodyListEntity bindableTransactionBodyListEntity = TransactionBody.Where(x => x.Index == value.Index).FirstOrDefault();
          SetProperty(ref _selectedBody, bindableTransactionBodyListEntity);
          return;
        }
        else
        {
          // With no row given, selection falls back to the last filled row, or to index 0 when no
          // row has a product yet.
          int lastFilledRowIndex = GetLastFilledRow();
          if (lastFilledRowIndex < 0)
          {
            lastFilledRowIndex = 0;
          }
          SetProperty(ref _selectedBody, TransactionBody.Where(x => x.Index == lastFilledRowIndex).FirstOrDefault());
        }
      }
    }

    /// <summary>
    /// Returns the Index of the last row, in collection order, whose ProductName is set, or -1 when
    /// there is none.
    /// </summary>
    private int GetLastFilledRow()
    {
      int lastFilledRowIndex = -1;
      if (TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName)).LastOrDefault() != null)
        lastFilledRowIndex = TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName)).LastOrDefault().Index;
      return lastFilledRowIndex;
    }

    /// <summary>
    /// First tries the row directly after index. If that row is filled or missing, it probes index
    /// + 0, index + 1 and so on up to index + 99 for a row with an empty ProductName. For example,
    /// with index 4, row 5 filled and row 6 empty, the loop skips 4 and 5 and returns row 6; null
    /// results if nothing in that range is empty.
    /// </summary>
    private BindableTransactionBodyListEntity GetNextRow(int index)
    {
      var nextTransaction = TransactionBody.Where(x => x.Index == index + 1 && string.IsNullOrEmpty(x.ProductName)).FirstOrDefault();
      int nextCounter = 0;

      while (nextTransaction == null && nextCounter < 100)
      {
        nextTransaction = TransactionBody.Where(x => x.Index == index + nextCounter && string.IsNullOrEmpty(x.ProductName)).FirstOrDefault();
        nextCounter++;
      }

      return nextTransaction;
    }

    /// <summary>
    /// Handler for changes to the body collection: it refills blank rows and recomputes every total
    /// in order, and any exception is only logged.
    /// </summary>
    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      try
      {
        if (EditingStart)
          return;
        // RemoveBlankFromTransactionBody is used here, as in GetDiscountSum, as the list of filled
        // rows, so the difference below is the number of blank rows. When fewer than two remain,
        // 15 more are generated.
        var blankList = this.RemoveBlankFromTransactionBody();

        int lengthOfTheList = blankList.Count();
        if (TransactionBody.Count - lengthOfTheList < 2 && !EditingStart)
          this.GenerateBlankRowForGrid(15);

        GetDiscountSum(out decimal sum, out decimal discountSum);
        // Without GST marking, the total is rounded to a whole amount away from zero: 10.5 becomes
        // 11 and 10.49 becomes 10.
        if (!_isMarkNShowGST)
        {
          TotalPrice = Math.Round(sum, MidpointRounding.AwayFromZero);
        }
        else
          TotalPrice = sum;
        decimal discountOnTotalValue = 0.0m;
        decimal.TryParse(_discountOnTotal, out discountOnTotalValue);
        // When amounts are shown after discount, row discounts are left out of TotalDiscount and
        // only the discount on the total counts.
        if (_showAmountAfterDiscount)
          discountSum = 0;
        // For example, with the Percentage type, a sum of 1000 and _discountOnTotal "5", 50 is
        // added to the row discounts. Text that doesn't parse counts as 0.
        TotalDiscount = discountSum + GetValueOfDiscountOnTotal(sum, discountOnTotalValue);
        if (TotalDiscount == decimal.Zero)
          this.ShowTotalDiscountOnBottom = false;
        else
          this.ShowTotalDiscountOnBottom = true;
        // AddGST reads the TotalDiscount set just above, so it has to run after it.
        AddGST();
        SetIsEditedValue(true);
        RecalculateTotalQuantity();
      }
      catch (Exception ex)
      {
        log.Error(ex.StackTrace);
      }
    }

    /// <summary>
    /// A Percentage discount is taken from the total and rounded to 2 places: 1234.56 at 7.5 gives
    /// 92.592, which becomes 92.59. Any other type returns the value as a flat amount.
    /// </summary>
    private decimal GetValueOfDiscountOnTotal(decimal totalPrice, decimal discountOnTotal)
    {
      if (SelectDiscountType == DiscountTypeEnum.Percentage.ToString())
        return Math.Round((totalPrice * discountOnTotal) / 100, 2);
      else
        return discountOnTotal;
    }

    /// <summary>
    /// Resets ServicesTotal, ProductsTotal and both GST accumulators before adding up the filled
    /// rows. Rows whose product is a Charge count as services; all others, including rows with a
    /// null Product, count as products. The discount of the row with Index 0 is kept in
    /// _lastDiscount, which SelectBody passes to OpenProductList.
    /// </summary>
    private void GetDiscountSum(out decimal sum, out decimal discountSum)
    {
      sum = 0; discountSum = 0;

      var bodyList = this.RemoveBlankFromTransactionBody();

      ServicesTotal = decimal.Zero;
      ProductsTotal = decimal.Zero;
      _gstOnServices = 0;
      _gstOnProducts = 0;
      foreach (var body in bodyList)
      {
        sum += body.SumPrice;
        discountSum += body.GetDiscountAmount(body.SumPrice);
        if (body.Item.Product != null && body.Item.Product.ProductType == ProductType.Charge)
        {
          ServicesTotal += body.SumPrice;
          _gstOnServices += body.GSTPerItem;
        }
        else
        {
          ProductsTotal += body.SumPrice;
          _gstOnProducts += body.GSTPerItem;
        }
        if (body.Index == 0)
          _lastDiscount = body.Discount;
      }
    }

    /// <summary>
    /// Setting this reruns AddGST, so RoundOff and FinalPrice follow the new choice at once.
    /// </summary>
    public bool RoundOffTotal
    {
      get { return _roundOffTotal; }
      set
      {
        _roundOffTotal = value;
        AddGST();
      }
    }

    public bool UseFirstProductDiscountForAll
    {
      get
      {
        return _useFirstProductDiscountForAll;
      }
      set
      {
        _useFirstProductDiscountForAll = value;
      }
    }
    /// <summary>
    /// Recomputes tax, final price, round-off and balance from the rows that have a product name,
    /// and returns at once while EditingStart is set.
    /// </summary>
    private void AddGST()
    {
      if (EditingStart)
        return;
      var bodyList = TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName));
      if (MarkNShowGST)
      {
        decimal totalSum = bodyList.Select(x => x.SumPrice).Sum();
        CommonFunc.IsValidDecimal(_insurance, out decimal insuranceValue);
        // The insurance is a percent of the row total, rounded to 2 places: 2000 at "1.5" gives
        // 30.00. It is also recomputed when the percent is zero but an amount exists, which resets
        // that amount to 0.
        if (insuranceValue != decimal.Zero || InsuranceAmount > decimal.Zero)
          InsuranceAmount = Math.Round((totalSum * insuranceValue) / 100, 2);
        decimal insuranceGSTValue = 0;
        // Tax on insurance uses the first filled row's GSTTaxSlab as a percent, so an insurance of
        // 30 at a slab of 18 adds 5.4 to GST.
        if (bodyList.FirstOrDefault() != null)
          insuranceGSTValue = _insuranceAmount * Convert.ToDecimal(bodyList.FirstOrDefault().GSTTaxSlab) / 100;
        decimal.TryParse(_discountOnTotal, out decimal discountOnTotalValue);
        if (!string.IsNullOrEmpty(_discountOnTotal) && discountOnTotalValue <= decimal.Zero)
          GST = bodyList.Select(x => x.GSTPerItem).Sum() + insuranceGSTValue;
        else
          GST = bodyList.Select(x => x.GSTPerItem).Sum() + insuranceGSTValue;
        // GST is split evenly between CGST and SGST: 18.50 gives 9.25 each.
        CGST = GST / 2;
        SGST = GST / 2;
        if (_servicesTotal == decimal.Zero)
          TotalPrice = totalSum;
        if (SelectedPartner != null)
        {
          // Copies the selected partner's GST number when it differs; the GSTNumber setter then
          // validates it and may look up the state.
          if (GSTNumber != SelectedPartner?.GSTNumber)
          {
            GSTNumber = SelectedPartner != null ? SelectedPartner?.GSTNumber : _gstNumber;
          }
        }
        TotalPriceText = "Total Amount";
        CESS = bodyList.Sum(x => Convert.ToDecimal(x.CESS));
      }
      else
      {
        // With GST marking off, GST is zero and the GST number is cleared. An empty number makes
        // the setter skip the state lookup.
        GST = (decimal)0;
        TotalPriceText = "Total Amount";
        GSTNumber = "";
      }

      var totalsum = bodyList.Sum(x => x.SumPrice);
      var nontaxabletotal = bodyList.Sum(x => x.NonTaxableAmount);
      // With no service charges, TotalPrice is rebuilt from the row sums, rounded as in
      // OnCollectionChanged, and the plain total is shown. Otherwise the services total view is
      // shown.
      if (_servicesTotal == decimal.Zero)
      {
        TotalPrice = _isMarkNShowGST ? totalsum : Math.Round(totalsum, MidpointRounding.AwayFromZero);
        ShowTotal = true;
        ShowServicesTotal = false;
      }
      else
      {
        ShowTotal = false;
        ShowServicesTotal = true;
      }
      // CESS1 or CESS2 text that doesn't parse counts as zero in the final price.
      decimal.TryParse(_CESS1, out decimal cess1);
      decimal.TryParse(_CESS2, out decimal cess2);
      FinalPrice = GetFinalPriceWithOutRoundOff(totalsum, GST, CESS, cess1, cess2, TotalDiscount, _insuranceAmount, _defaultValueForDecimalPlaces);
      NonTaxableAmountTotal = nontaxabletotal;

      // When the final price is positive and no round-off has been set yet, a round-off is
      // computed only if rounding is on; otherwise RoundOff stays null. In other cases it is
      // recomputed if rounding is on, or reset to "0". Assigning RoundOff runs its setter, which
      // adds the round-off to FinalPrice.
      if (_finalPrice > 0 && _roundOff == null)
      {
        string roundOffValue = "0";
        if (_roundOffTotal)
        {
          roundOffValue = CommonFunc.GetRoundOff(GetFinalPriceWithOutRoundOff(totalsum, GST, CESS, cess1, cess2, TotalDiscount, _insuranceAmount, _defaultValueForDecimalPlaces)).ToString();
          RoundOff = roundOffValue;
        }
      }
      else if(_roundOffTotal)
      {
        string roundOffValue = 
              CommonFunc.GetRoundOff(GetFinalPriceWithOutRoundOff(totalsum, GST, CESS, cess1, cess2, TotalDiscount, _insuranceAmount, _defaultValueForDecimalPlaces)).ToString();
        RoundOff = roundOffValue;
      }
      else
        RoundOff = "0";

      // Payment text that doesn't parse counts as zero. For example, FinalPrice 1180 with received
      // "1000" and an empty second payment leaves 180.
      decimal.TryParse(_receivedAmount, out decimal receivedAmountValue);
      decimal.TryParse(_secondPaymentAmount, out decimal secondPaymentValue);
      RemainingBalance = FinalPrice - receivedAmountValue - secondPaymentValue;
    }

    public string AdhaarNumber
    {
      get { return _adhaarNumber; }
      set
      {
        SetProperty(ref _adhaarNumber, value);
      }
    }

    public string GSTNumber
    {
      get { return _gstNumber; }
      set
      {
        SetProperty(ref _gstNumber, value);
        // The handler runs after the value is stored, for every assignment, including the ones
        // AddGST makes.
        ActionOnChangeGSTNumber(value);
      }
    }

    /// <summary>
    /// An invalid number raises an error but processing goes on. The existing number is taken from
    /// Item.Partner, then Item.Head, then SelectedPartner. A lookup happens only when a non-empty
    /// value differs from that existing number, and only a found state code updates Head.StateCode
    /// and the same-state check.
    /// </summary>
    private void ActionOnChangeGSTNumber(string value)
    {
      if (!string.IsNullOrEmpty(value) && !GSTINValidator.validGSTIN(value.Trim()))
      {
        NotificationProvider.Error("Error", "Not a valid GST number");
      }
      string existingGSTNumber = null;
      if (Item.Partner != null && !string.IsNullOrEmpty(Item.Partner.GSTNumber))
        existingGSTNumber = Item.Partner.GSTNumber;
      else if (!string.IsNullOrEmpty(Item.Head.GSTNumber))
        existingGSTNumber = Item.Head.GSTNumber;
      else if (SelectedPartner != null)
        existingGSTNumber = SelectedPartner.GSTNumber;
      if (!string.IsNullOrEmpty(value))
      {
        if ((existingGSTNumber != value) || string.IsNullOrEmpty(existingGSTNumber))
        {
          string code = GetStateCode(value);
          if (!string.IsNullOrEmpty(code))
          {
            this.Item.Head.StateCode = code;
            IsClientHasSameStateAsCompany(code);
          }
        }
      }
    }

    /// <summary>
    /// Returns an empty string for an empty number, no network, an invalid number or any exception.
    /// Otherwise it asks the GSTIN search service for the registered address's state field and
    /// returns the matching entry from GetAllStates.
    /// </summary>
    private string GetStateCode(string gSTNumber)
    {
      try
      {
        if (string.IsNullOrEmpty(gSTNumber))
          return "";
        if (!(CheckNet()))
        {
          return string.Empty;
        }
        if (!string.IsNullOrEmpty(gSTNumber) && !GSTINValidator.validGSTIN(gSTNumber.Trim()))
        {
          NotificationProvider.Error("Error", "Not a valid GST  number");
          return "";
        }
        log.Info("Get user detail for " + _gstNumber);
        UiServices.SetBusyState();
        GSTINSearch gstinSearch = new GSTINSearch(new FileConfigGst());
        var result = gstinSearch.GetGSTUserDetail(gSTNumber);
        string stateCode = result.PRADR.addr.stcd;
        string state = null;
        // The returned state name is mapped to its state code; an unknown name gives null, which
        // callers treat as no result.
        if (CommonFunc.GetAllStates().Keys.Contains(stateCode))
          state = CommonFunc.GetAllStates()[stateCode];
        return state;
      }
      catch (Exception ex)
      {
        log.Error("GetUserDetail--" + ex.Message);
        return string.Empty;
      }
    }

    public string PhoneNumber
    {
      get { return _phoneNumber; }
      set
      {
        SetProperty(ref _phoneNumber, value);
      }
    }

    public bool? ShowPhoneNumber
    {
      get { return _showPhoneNumber; }
      set
      {
        SetProperty(ref _showPhoneNumber, value);
      }
    }
    public bool? ShowGSTNumber
    {
      get { return _showGSTNumber; }
      set
      {
        SetProperty(ref _showGSTNumber, value);
      }
    }
    public bool? ShowAdhaarNumber
    {
      get { return _showAdhaarNumber; }
      set
      {
        SetProperty(ref _showAdhaarNumber, value);
      }
    }

    public bool? ShowFooter
    {
      get { return _showFooter; }
      set
      {
        SetProperty(ref _showFooter, value);
      }
    }

    public bool? ShowRoundOff
    {
      get { return _showRoundOff; }
      set
      {
        SetProperty(ref _showRoundOff, value);
      }
    }

    public string RoundOff
    {
      get { return _roundOff; }
      set
      {
        SetProperty(ref _roundOff, value);
        // The value is stored before it is checked. It is validated with any '+' or '-' signs
        // removed, and an invalid value shows an error and leaves FinalPrice as it was.
        if (!CommonLib.CommonFunc.IsValidDecimal(_roundOff?.Replace("-","").Replace("+","") ?? "", out decimal roundOffInt))
        {
          NotificationProvider.Error(Common.CommonInfo.Caption, "Only decimal value allowed for round off.");
          return;
        }
        decimal.TryParse(CESS1, out decimal cess1);
        // This sum takes SumPrice from every row in TransactionBody, not only the filled ones that
        // AddGST uses.
        decimal sumPrice= TransactionBody.Select(x => x.SumPrice).Sum();
        decimal.TryParse(CESS2, out decimal cess2);
        if (_servicesTotal == decimal.Zero)
          TotalPrice = sumPrice;
        decimal finalPriceWithoutRoundOff = CommonFunc.GetFinalPriceWithOutRoundOff(sumPrice, GST, CESS, cess1, cess2, TotalDiscount, _insuranceAmount, _defaultValueForDecimalPlaces);
        // A signed value adds to or takes from the final price: 1179.60 with "+0.40" gives
        // 1180.00, and with "-0.60" gives 1179.00.
        if (decimal.TryParse(_roundOff, out _))
        {
          decimal.TryParse(_roundOff.ToString(), out roundOffInt);
          FinalPrice = finalPriceWithoutRoundOff + roundOffInt;
        }
        else
          FinalPrice = finalPriceWithoutRoundOff;
      }
    }

    /// <summary>
    /// Rounds to _defaultValueForDecimalPlaces on both get and set. Math.Round on a decimal rounds
    /// midpoints to even, so with 2 places 1180.005 becomes 1180.00 and 1180.015 becomes 1180.02.
    /// </summary>
    public decimal FinalPrice
    {
      get
      {
        _finalPrice = Math.Round(_finalPrice, _defaultValueForDecimalPlaces);
        return _finalPrice;
      }
      set
      {
        value = Math.Round(value, _defaultValueForDecimalPlaces);
        SetProperty(ref _finalPrice, value);
      }
    }

    /// <summary>
    /// Uses the same rounding as FinalPrice and shows the non-taxable total only when it is above
    /// zero.
    /// </summary>
    public decimal NonTaxableAmountTotal
    {
      get
      {
        _nonTaxableAmountTotal = Math.Round(_nonTaxableAmountTotal, _defaultValueForDecimalPlaces);
        return _nonTaxableAmountTotal;
      }
      set
      {
        value = Math.Round(value, _defaultValueForDecimalPlaces);
        SetProperty(ref _nonTaxableAmountTotal, value);
        if (_nonTaxableAmountTotal > 0)
          TotalNonTaxableAmountVisibility = Visibility.Visible;
        else
          TotalNonTaxableAmountVisibility = Visibility.Collapsed;
      }
    }

    /// <summary>
    /// Stores the flag, recomputes the totals and copies the flag to every filled row. Turning it
    /// off hides state, address and authentication; turning it on shows them only when no partner
    /// is selected.
    /// </summary>
    public bool MarkNShowGST
    {
      get { return _isMarkNShowGST; }
      set
      {
        SetProperty(ref _isMarkNShowGST, value);
        AddGST();
        TransactionBody.Where(x => !string.IsNullOrEmpty(x.ProductName)).ForEach(x =>
        {
          if (x.ShowGST != value)
          {
            x.ShowGST = value;
          }
        });
        if (!value)
        {
          ShowState = false;
          ShowAddress = false;
          ShowAuthentication = false;
        }
        else
        {
          if (SelectedPartner == null)
          {
            ShowState = true;
            ShowAddress = true;
            ShowAuthentication = true;
          }
        }
      }
    }

    /// <summary>
    /// Turning this on picks GST when the partner or head has a GST number, Aadhaar when only an
    /// Aadhaar number exists, and GST when neither does. Turning it off leaves the selection and
    /// the number fields as they are.
    /// </summary>
    public bool ShowAuthentication
    {
      get { return _showAuthentication; }
      set
      {
        SetProperty(ref _showAuthentication, value);
        if (value)
        {
          if (this.IsGSTNumberAvailable())
          {
            SelectedAuthentication = AuthenticationEnum.GSTNumber.ToString();
            ShowGSTNumber = true;
            ShowAdhaarNumber = false;
          }
          else if (this.IsAdhaarNumberAvailable())
          {
            SelectedAuthentication = AuthenticationEnum.AadhaarNumber.ToString();
            ShowGSTNumber = false;
            ShowAdhaarNumber = true;
          }
          else
          {
            SelectedAuthentication = AuthenticationEnum.GSTNumber.ToString();
            ShowGSTNumber = true;
            ShowAdhaarNumber = false;
          }
        }
      }
    }

    /// <summary>
    /// Checks the partner's GST number first, then the one on the transaction head.
    /// </summary>
    private bool IsGSTNumberAvailable()
    {
      if (Item.Partner != null && !string.IsNullOrEmpty(Item.Partner.GSTNumber))
        return true;
      else if (!string.IsNullOrEmpty(Item.Head.GSTNumber))
        return true;
      else return false;
    }

    /// <summary>
    /// Checks the partner's Aadhaar number first, then the one on the transaction head.
    /// </summary>
    private bool IsAdhaarNumberAvailable()
    {
      if (Item.Partner != null && !string.IsNullOrEmpty(Item.Partner.AdhaarNumber))
        return true;
      else if (!string.IsNullOrEmpty(Item.Head.AdhaarNumber))
        return true;
      else return false;


    }

    /// <summary>
    /// When a party name was typed, this saves a new partner that is both supplier and customer,
    /// with a new Guid id and the selected state's code, or the store's state code when none
    /// matches. Otherwise it opens the partner editor without blocking, and the result comes back
    /// through EPVM_OnSave.
    /// </summary>
    private void AddNewPartner(object paramtere)
    {
      ICommonFuncDI commonService = new CommonFuncDI();
      if (!string.IsNullOrEmpty(_partyName))
      {
        string code = "";
        code = CommonFunc.GetStateCodeByName(_selectedState);
        PartnerEntity party = new PartnerEntity();
        {
          party.Name = _partyName;
          party.Supplier = true;
          party.Customer = true;
          party.Address = _address;
          party.StateCode = !string.IsNullOrEmpty(code) ? code : Common.CommonInfo.StoreStateCode;
          party.Id = Guid.NewGuid().ToString();
          party.State = CommonFunc.GetStateNameByValue(party.StateCode);
        }
        _managePartner.NewPartner(party);
        PartyName = party.Name;
        return;
      }
      PartnerEntity entity = new PartnerEntity();
      EditPartnerViewModel EPVM = new EditPartnerViewModel(entity, true, "Partner", commonService, _managePartner);
      EPVM.WindowState = WindowState.Normal;
      EPVM.OnSave += EPVM_OnSave;
      EditItemWindow EIV = new EditItemWindow
      {
        DataContext = EPVM
      };
      CommonAldavel.TopMostWindow(EIV, null);
      // When the window closes, the save handler is detached and the window's DataContext is
      // cleared.
      EIV.Closed += (s, e) =>
      {
        EPVM.OnSave -= EPVM_OnSave;
        EIV.DataContext = null;
      };
      EIV.Show();
    }

    /// <summary>
    /// Makes the partner saved in the editor the selected party for this transaction and confirms
    /// the name in a notification.
    /// </summary>
    private void EPVM_OnSave(PartnerEntity Item)
    {
      PartyName = Item.Name;
      SelectedPartner = Item;
      NotificationProvider.Info("New Party Added", $"Party name:{Item.Name}");
    }

    public ICommand AddPartnerCommand
    {
      get
      {
        if (_addPartnerCommand == null)
        {
          // Created on first use; the command can always run.
          _addPartnerCommand = new RelayCommand(AddNewPartner, s => true);
        }
        return _addPartnerCommand;
      }
      set
      {
        SetProperty(ref _addPartnerCommand, value);
      }
    }

    public ICommand ShowGridSettingCommand
    {
      get
      {
        if (_showGridSettingCommand == null)
        {
          _showGridSettingCommand = new RelayCommand(OpenGridSetting, s => true);
        }
        return _showGridSettingCommand;
      }
    }

    /// <summary>
    /// Opens the grid settings editor maximized. Saving there calls EPVM_OnSave1, which reloads
    /// column visibility.
    /// </summary>
    private void OpenGridSetting(object obj)
    {
      SettingEditTransactionViewModel EPVM = new SettingEditTransactionViewModel(null, true, "GridSetting", _transactionTypes, _serviceProvider, _commonFuncDI, _manageTrasactionSetting);
      EPVM.OnSave += EPVM_OnSave1;
      EPVM.WindowState = WindowState.Maximized;
      EditItemWindow EIV = new EditItemWindow
      {
        DataContext = EPVM
      };
      CommonAldavel.TopMostWindow(EIV, null);

      EIV.Show();
    }
    private void EPVM_OnClose()
    {
      this.ReadVisibility(false);
      this.SetIsEditedValue(false);
    }

    public ICommand ShowFooterSettingCommand
    {
      get
      {
        if (_showFooterSettingCommand == null)
        {
          _showFooterSettingCommand = new RelayCommand(OpenFooterSetting, s => true);
        }
        return _showFooterSettingCommand;
      }
    }

    /// <summary>
    /// Works like OpenGridSetting but opens the footer settings page.
    /// </summary>
    private void OpenFooterSetting(object obj)
    {
      SettingEditTransactionViewModel EPVM = new SettingEditTransactionViewModel(null, true, "FooterSetting", _transactionTypes, _serviceProvider, _commonFuncDI, _manageTrasactionSetting);
      EPVM.OnSave += EPVM_OnSave1;
      EPVM.WindowState = WindowState.Maximized;
      EditItemWindow EIV = new EditItemWindow
      {
        DataContext = EPVM
      };
      CommonAldavel.TopMostWindow(EIV, null);

      EIV.Show();
    }

    /// <summary>
    /// After settings are saved, visibility is read again and the edited flag is cleared.
    /// </summary>
    private void EPVM_OnSave1(ProductListEntity Item)
    {
      this.ReadVisibility(false);
      this.SetIsEditedValue(false);
    }

    public ICommand MouseDoubleClickedCommand
    {
      get
      {
        if (_mouseDoubleClickedCommand == null)
        {
          // Created on first use; a double click runs SelectRow, and the command can always run.
          _mouseDoubleClickedCommand = new RelayCommand(SelectRow, s => true);
        }
        return _mouseDoubleClickedCommand;
      }
      set
      {
        SetProperty(ref _mouseDoubleClickedCommand, value);
      }
    }
  }
}
