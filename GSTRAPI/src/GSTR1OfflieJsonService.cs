/*
 * Builds the sections of a GSTR-1 offline JSON return from lists of transaction heads: B2B, B2CS
 * and B2CL invoices, registered and unregistered credit and debit notes, the HSN summary, the
 * document-issue summary, and nil-rated and nil-return data. Each public builder filters the heads
 * by cancellation, transaction type, MarkForGST, whether a GSTIN is found on the partner or the
 * head, and sometimes state and amount. It then reads each head's lines through
 * _manageTransactions.ListBody and gets per-line tax from GetItemDetail, which splits it into CGST
 * and SGST or IGST by comparing the resolved state code with CommonInfo.StoreStateCode. Lines are
 * then regrouped by tax rate. Several builders overwrite Head.StateCode, GSTNumber and PartnerId
 * on the entities they are given, so later calls on the same list see the changed values. The note
 * counter, the HSN description cache and ErrorMessages live on the instance and carry over between
 * calls.
 */
using EntityLayer;
using GSTRAPI.GSTIN;
using QuaraLix;
using Aldavel.GenerateHtml;
using Aldavel.Model;
using GSTRAPI.Nill;
using CommonLib;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using BusinessLayer.Interface;
using GSTRAPI.Interface;
using GSTR1Models = GSTRAPI.GSTR1.Models;
using Common;

namespace GSTRAPI;

public class GSTR1OfflieJsonService : IGSTR1OfflineJsonService
{
    private readonly IManageTransactions _manageTransactions;
    private readonly IFileConfigGst _fileConfigGst;
    private readonly IAuthenticationAPIMaster _authenticationAPI;
    private readonly IManagePartners _managePartners;
    private readonly ICommonFuncDI _commonFuncDI;
    private readonly IManageTransactionSetting _manageTransactionSetting;
    /// <summary>
    /// Maps an HSN code to the description or error text found for it, so each code is looked up at
    /// most once for the life of this instance.
    /// </summary>
    private readonly Dictionary<string, string> _hsnDescriptions = new();
    /// <summary>
    /// Note-number counter. GetCDNR and GetCDNUR reset it to 1, and it increases once per note in
    /// GetNote and once per state group in GetCDNURSingle. Debit-note numbers therefore continue
    /// into the credit notes of the same call.
    /// </summary>
    private int _notsequence = 1;
    /// <summary>
    /// Created on first use by the nil-rated calculation, which adds each contributing receipt
    /// number once. Nothing shown clears it between calls.
    /// </summary>
    private List<string> _receiptNumberList;
    private List<string> _HSNList;
    public GSTR1OfflieJsonService(IManageTransactions manageTransactions
        , IManagePartners managePartners, IFileConfigGst fileConfigGst
        , IAuthenticationAPIMaster authenticationAPI,
        IManageTransactionSetting manageTransactionSetting)
    {
        _manageTransactionSetting = manageTransactionSetting;
        _manageTransactions = manageTransactions;
        _fileConfigGst = fileConfigGst;
        _authenticationAPI = authenticationAPI;
        _managePartners = managePartners;
        // Initialised here so GetHSNDescription can append without a null check.
        this.ErrorMessages = new List<string>();
    }

    /// <summary>
    /// Computes one line's tax detail. When partnerStateCode equals the store's state, samt and
    /// camt are filled and iamt is null; otherwise only iamt is filled. If GetGSTPerItem gives
    /// 18.00 for a line, an intrastate partner gets samt 9.00 and camt 9.00, and an interstate
    /// partner gets iamt 18.00.
    /// </summary>
    public ItemDetail GetItemDetail(TransactionBodyListEntity bodyItem,
       string partnerStateCode,
       TransactionType transactionType = TransactionType.Sale)
    {
        // The flag that says whether tax is already included in the price comes from the
        // sell-price or cost-price setting, depending on the transaction type.
        var IsTaxIncludedInPrice = GetIsTaxIncludedInPrice(bodyItem, transactionType);
        var IAMT = GetIAMT(bodyItem.Body.Price, bodyItem.Body.Discount, bodyItem.Body.DiscountType,
            bodyItem.Body.Quantity, partnerStateCode, bodyItem.Body.GSTTaxSlab, IsTaxIncludedInPrice);
        var SAMT = GetSAMT(bodyItem.Body.Price, bodyItem.Body.Discount, bodyItem.Body.DiscountType, bodyItem.Body.Quantity, partnerStateCode, bodyItem.Body.GSTTaxSlab, IsTaxIncludedInPrice);
        // CGST and SGST are equal halves of the same computed tax, so one computation serves both.
        var CAMT = SAMT;
        var isCompanyStateCode = partnerStateCode == CommonInfo.StoreStateCode;
        // The taxable value is computed separately from the tax, with the quantity and discount
        // passed as strings.
        var taxableValue = Aldavel.GenerateHtml.CommonCalucation.
            GetSumPrice(bodyItem, bodyItem.Body.Quantity.ToString(),
            true, true,
            bodyItem.Body.Discount.ToString(), transactionType);
        // Math.Round with only a digit count uses banker's rounding here, unlike the
        // away-from-zero rounding in GetSAMT.
        var itemDetail = new ItemDetail
        {
            txval = Math.Round(taxableValue, 2),
            csamt = 0,
            samt = isCompanyStateCode ? Math.Round(SAMT, 2) : null,
            camt = isCompanyStateCode ? Math.Round(CAMT, 2) : null,
            iamt = !isCompanyStateCode ? Math.Round(IAMT, 2) : null,
            rt = Math.Round(Convert.ToDecimal(CommonFunc.GetEnumDescription((System.Enum)bodyItem.Body.GSTTaxSlab)), 2)
        };
        return itemDetail;
    }


    /// <summary>
    /// Picks the tax-inclusive flag. A line with no product counts as tax-exclusive. Sale and
    /// CreditNote use the sell-price flag, and every other type uses the cost-price flag.
    /// </summary>
    private static bool GetIsTaxIncludedInPrice(TransactionBodyListEntity bodyItem, TransactionType transactionType)
    {
        if (bodyItem.Product == null)
        {
            return false;
        }
        if (transactionType == TransactionType.Sale || transactionType == TransactionType.CreditNote)
        {
            return bodyItem.Product.IsTaxIncludedInSellPrice;
        }
        return bodyItem.Product.IsTaxIncludedInCostPrice;
    }

    /// <summary>
    /// Halves the full per-item GST and rounds away from zero. For example, 18.05 becomes 9.025 and
    /// then 9.03. The tax is computed before the state check, so interstate lines also pay for the
    /// calculation and then get 0.
    /// </summary>
    private static decimal GetSAMT(decimal price, decimal discount,
    DiscountTypeEnum discountTypeEnum, decimal quantity,
    string partnerStateCode, GSTTaxSlabEnum gstTaxSlab, bool isTaxIncludedInPrice)
    {
        var SAMT = CommonFunc.GetGSTPerItem(price, isTaxIncludedInPrice, quantity,
            gstTaxSlab, discount, discountTypeEnum,
            calucationForGST: true) / 2;
        SAMT = Math.Round(SAMT, 2, MidpointRounding.AwayFromZero);
        if (partnerStateCode != CommonInfo.StoreStateCode)
        {
            return 0M;
        }
        return SAMT;
    }

    /// <summary>
    /// Returns the full, unrounded IGST for interstate lines and 0 for intrastate ones, so callers
    /// that need two decimals must round it themselves.
    /// </summary>
    private static decimal GetIAMT(decimal price, decimal discount, 
        DiscountTypeEnum discountTypeEnum, 
        decimal quantity,
        string partnerStateCode, GSTTaxSlabEnum gstTaxSlab, bool isTaxIncludedInPrice)
    {
        if (partnerStateCode == CommonInfo.StoreStateCode)
        {
            return 0M;
        }
        return CommonFunc.GetGSTPerItem(price, isTaxIncludedInPrice, quantity,
            gstTaxSlab, discount, discountTypeEnum,
            calucationForGST: true);
    }

    public IEnumerable<B2CSInvoiceForOfflineJSON> GetB2CSInvoicesForOfflineJson(List<TransactionHeadListEntity> list)
    {

        // Keeps unregistered, uncancelled sales marked for GST: interstate ones only when
        // TotalPrice is at most 250000, intrastate ones at any amount. With no partner, the head's
        // own state code decides.
        var transactionHeads = list.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault() == false)
            .Where(x => x.Head.TransactionType == TransactionType.Sale
            && string.IsNullOrEmpty(x.Partner?.GSTNumber) == true
                    && string.IsNullOrEmpty(x.Head.GSTNumber)
                    && x.Head.MarkForGST
                    && ((x.Partner?.StateCode != CommonInfo.StoreStateCode || x.Partner == null && x.Head.StateCode != CommonInfo.StoreStateCode)
                    && x.Head.TotalPrice <= 250000
                        || (x.Partner?.StateCode == CommonInfo.StoreStateCode || x.Partner == null && x.Head.StateCode == CommonInfo.StoreStateCode))).ToList();
        // Replaces each kept head's StateCode with the resolved one, for example the shipping
        // party's state, and this change is visible to the caller's entities.
        transactionHeads.ForEach(x => x.Head.StateCode = this.GetStateCode(x));
        var b2CSInvoices = new List<B2CSInvoiceForOfflineJSON>();
        var b2CSInvoicesFinal = new List<B2CSInvoiceForOfflineJSON>();
        foreach (var stateWiseInvoices in transactionHeads.GroupBy(x => x.Head.StateCode))
        {
            var stateCode = stateWiseInvoices.Key;
            // The working list is reused for each state and must be emptied first, because
            // GroupRateWise sums every row in it. Without the clear, earlier states' rows would be
            // added into later states' totals.
            b2CSInvoices.Clear();
            foreach (var invoice in stateWiseInvoices)
            {
                foreach (var body in _manageTransactions.ListBody(invoice.Head.Id))
                {
                    // Only the sell-price flag is consulted, which matches the Sale-only filter
                    // above.
                    var IsTaxIncludedInPrice = body.Product != null &&  body.Product.IsTaxIncludedInSellPrice;
                    // Because GetIAMT and GetSAMT return 0 rather than null for the tax that does
                    // not apply, B2CS rows carry zeros in those fields.
                    var IAMT = GetIAMT(body.Body.Price, body.Body.Discount, body.Body.DiscountType, body.Body.Quantity,
                        stateCode, body.Body.GSTTaxSlab, IsTaxIncludedInPrice);
                    var SAMT = GetSAMT(body.Body.Price, body.Body.Discount, body.Body.DiscountType,
                        body.Body.Quantity, stateCode, body.Body.GSTTaxSlab, IsTaxIncludedInPrice);
                    var taxableValue = Aldavel.GenerateHtml.CommonCalucation.
                        GetSumPrice(body, body.Body.Quantity.ToString(),
                        true, true,
                        body.Body.Discount.ToString(), invoice.Head.TransactionType);
                    // These per-line rows are intermediate. Only the rate-grouped rows built by
                    // GroupRateWise are returned, and those do not set flag.
                    var b2CSInvoice = new B2CSInvoiceForOfflineJSON
                    {
                        flag = 'N',
                        pos = stateCode,
                        sply_ty = this.GetSupplyType(stateCode),
                        typ = "OE",
                        txval = taxableValue,
                        iamt = IAMT,
                        camt = SAMT,
                        csamt = 0,
                        samt = SAMT,
                        rt = Convert.ToDecimal(CommonFunc.GetEnumDescription((System.Enum)body.Body.GSTTaxSlab))
                    };

                    b2CSInvoices.Add(b2CSInvoice);
                }
            }
            // Adds one row per distinct rate for this state to the final list.
            this.GroupRateWise(b2CSInvoicesFinal, b2CSInvoices, stateCode);
        }

        return b2CSInvoicesFinal;
    }

    /// <summary>
    /// Collapses rows of one state into one row per rate by summing the taxable value and each tax.
    /// For example, rows at rate 5 with txval 100 and 200 become one row with txval 300. The sums
    /// are taken over values that are not rounded at line level, apart from the halved SGST and
    /// CGST.
    /// </summary>
    private void GroupRateWise(List<B2CSInvoiceForOfflineJSON> b2CSInvoicesFinal, List<B2CSInvoiceForOfflineJSON> b2CSInvoices, string stateCode)
    {
        foreach (var rateWiseInvoices in b2CSInvoices.GroupBy(x => x.rt))
        {
            var b2CSInvoice = new B2CSInvoiceForOfflineJSON
            {
                pos = stateCode,
                sply_ty = this.GetSupplyType(stateCode),
                typ = "OE",
                rt = rateWiseInvoices.Key,
                txval = rateWiseInvoices.Sum(x => x.txval),
                iamt = rateWiseInvoices.Sum(x => x.iamt),
                camt = rateWiseInvoices.Sum(x => x.camt),
                csamt = 0,
                samt = rateWiseInvoices.Sum(x => x.samt)
            };
            b2CSInvoicesFinal.Add(b2CSInvoice);
        }
    }
    /// <summary>
    /// Returns INTRA only for the store's own state code and INTER for anything else, including
    /// null.
    /// </summary>
    private string GetSupplyType(string pos)
    {
        if (pos == CommonInfo.StoreStateCode)
        {
            return "INTRA";
        }
        return "INTER";
    }

    /// <summary>
    /// The value is the head's total, which already holds the GST, not a sum of the items. It
    /// returns null when the invoice has no items, and callers drop those invoices.
    /// </summary>
    private InvoiceBaseOfflineJson GetInvoiceBase(TransactionHeadListEntity item)
    {
        // The resolved state decides whether the item groups carry CGST and SGST or IGST.
        var stateCode = GetStateCode(item);
        var invoice = new InvoiceBaseOfflineJson()
        {
            val = item.Head.TotalPrice,
            inum = item.Head.ReceiptNumber,
            idt = item.Head.Date.ToString(Constant.DATE_FORMAT),
            itms = this.GetItems(item.Head.Id, stateCode, item.Head.TransactionType)
        };
        if (invoice.itms.Count > 0)
        {
            return invoice;
        }
        return null;
    }

    /// <summary>
    /// Resolves a head's place of supply. With no shipping party, it uses the partner's state code,
    /// or the head's own when there is no partner. An empty result falls back to the store's state,
    /// which makes the head intrastate. With a shipping party, it uses that party's state code as
    /// fetched, even if that is empty.
    /// </summary>
    private string GetStateCode(TransactionHeadListEntity item)
    {
        if (string.IsNullOrEmpty(item.Head.ShippedToId))
        {
            var stateCode = item.Partner != null ? item.Partner.StateCode : item.Head.StateCode;
            if (string.IsNullOrEmpty(stateCode))
            {
                return CommonInfo.StoreStateCode;
            }
            else
            {
                return stateCode;
            }
        }

        return _managePartners.GetParty(item.Head.ShippedToId).FirstOrDefault().StateCode;
    }

    /// <summary>
    /// Builds a B2B invoice whose value is recomputed from its rate groups rather than taken from
    /// the head's TotalPrice. Sum over nullable decimals skips nulls. An intrastate invoice with
    /// txval 1000 at 18 percent therefore gives 1000 + 90 + 90 = 1180.
    /// </summary>
    private InvoiceOfflineJson GetInvoice(TransactionHeadListEntity item)
    {
        var stateCode = GetStateCode(item);
        var invoice = new InvoiceOfflineJson()
        {
            inv_typ = "R",
            inum = item.Head.ReceiptNumber,
            idt = item.Head.Date.ToString(Constant.DATE_FORMAT),
            pos = stateCode,
            itms = this.GetItems(item.Head.Id, stateCode, item.Head.TransactionType)
        };
        invoice.val = invoice.itms.Sum(x => x.itm_det.txval) + invoice.itms.Sum(x => x.itm_det.iamt)
            + invoice.itms.Sum(x => x.itm_det.camt) + invoice.itms.Sum(x => x.itm_det.samt);
        return invoice;
    }

    /// <summary>
    /// Works in two passes. The first builds a detail for every line. The second groups those
    /// details by rate and recomputes each tax from the group's summed taxable value. For example,
    /// intrastate lines of 100.00 and 50.55 at 18 percent give txval 150.55, and camt and samt each
    /// become round(150.55 × 18 / 100 / 2) = round(13.5495) = 13.55.
    /// </summary>
    public List<ItemGSTR1Json> GetItems(string headId, string partnerStateCode,
        TransactionType transactionType)
    {
        var itemGSTR1JsonsActual = new List<ItemGSTR1Json>();
        var num = 1;
        foreach (var body in this._manageTransactions.ListBody(headId))
        {
            var itemGSTR1Json = new ItemGSTR1Json();
            var itemDetail = GetItemDetail(body, partnerStateCode, transactionType);
            itemGSTR1Json.num = num++;
            itemGSTR1Json.itm_det = itemDetail;
            itemGSTR1JsonsActual.Add(itemGSTR1Json);
        }
        // Group numbers restart at 1, so the returned num values count rate groups, not lines.
        num = 1;
        var itemGSTR1Jsons = new List<ItemGSTR1Json>();
        foreach (var rtWiseItems in itemGSTR1JsonsActual.GroupBy(x => x.itm_det.rt))
        {
            var itemGSTR1Json = new ItemGSTR1Json();
            itemGSTR1Json.num = num++;
            itemGSTR1Json.itm_det = new ItemDetail();
            itemGSTR1Json.itm_det.txval = Math.Round(rtWiseItems.Sum(x => x.itm_det.txval), 2, MidpointRounding.AwayFromZero);
            // All lines share one partnerStateCode, so within a group either every samt is null or
            // none is, and the same holds for camt and iamt.
            itemGSTR1Json.itm_det.samt = rtWiseItems.All(x => x.itm_det.samt == null) ? null
                : Math.Round(itemGSTR1Json.itm_det.txval * (rtWiseItems.Key ?? 0) / 100 / 2, 2, MidpointRounding.AwayFromZero);
            itemGSTR1Json.itm_det.camt = rtWiseItems.All(x => x.itm_det.camt == null) ? null
                : Math.Round(itemGSTR1Json.itm_det.txval * (rtWiseItems.Key ?? 0) / 100 / 2, 2, MidpointRounding.AwayFromZero);
            // IGST uses the whole rate rather than half.
            itemGSTR1Json.itm_det.iamt = rtWiseItems.All(x => x.itm_det.iamt == null) ? null
                : Math.Round(itemGSTR1Json.itm_det.txval * (rtWiseItems.Key ?? 0) / 100, 2, MidpointRounding.AwayFromZero);
            itemGSTR1Json.itm_det.rt = rtWiseItems.Key;
            itemGSTR1Jsons.Add(itemGSTR1Json);
        }
        return itemGSTR1Jsons;
    }

    /// <summary>
    /// Builds a return for a period with no supplies. Both gross-turnover fields are zero, and the
    /// nil section holds only zero amounts.
    /// </summary>
    public SaveGSTR1OfflineJson NillReturn(int month, int year)
    {
        var saveGSTR1OfflineJson = new SaveGSTR1OfflineJson();
        saveGSTR1OfflineJson.gstin = CommonInfo.GstNumber;
        // The period is a two-digit month followed by the year, as in the full return.
        saveGSTR1OfflineJson.fp = month.ToString("00") + year.ToString();

        saveGSTR1OfflineJson.gt = 0M;
        saveGSTR1OfflineJson.cur_gt = 0M;
        saveGSTR1OfflineJson.nilSupply = GetNilSupplies();
        return saveGSTR1OfflineJson;
    }


    /// <summary>
    /// Builds one B2B entry per counterparty. The heads are filtered by the given type (Sale by
    /// default), by MarkForGST and by a GSTIN on the partner, or on the head when there is no
    /// partner.
    /// </summary>
    public IEnumerable<B2BInvoiceOfflineJson> GetB2BInvoices(List<TransactionHeadListEntity> lst, TransactionType transactionType = TransactionType.Sale)
    {
        var lstSale = lst.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault() == false)
            .Where(x => x.Head.TransactionType == transactionType && x.Head.MarkForGST &&
            (!string.IsNullOrEmpty(x.Partner?.GSTNumber) || (x.Partner == null && !string.IsNullOrEmpty(x.Head.GSTNumber)))).ToList();
        // Copies the partner's GSTIN and id onto the head. Without a partner, the party name
        // becomes PartnerId and so becomes the grouping key.
        lstSale.ForEach(x => { x.Head.GSTNumber = x.Partner != null ? x.Partner.GSTNumber : x.Head.GSTNumber; 
            x.Head.PartnerId = x.Partner != null? x.Partner.Id : x.Head.PartyName; });

        // Groups by PartnerId, so each counterparty gets one ctin entry with all of its invoices.
        var GstWised = lstSale.Where(p => !string.IsNullOrEmpty(p.Head.GSTNumber)).GroupBy(p => p.Head.PartnerId);
        var lstb2bInvoice = new List<B2BInvoiceOfflineJson>();
        foreach (var item in GstWised)
        {
            var b2bInvoice = new B2BInvoiceOfflineJson();
            // The counterparty GSTIN is the group's own, copied onto its heads above.
            b2bInvoice.ctin = item.First().Head.GSTNumber;
            var invoices = new List<InvoiceOfflineJson>();
            foreach (var i in item)
            {
              // Each invoice's value is rebuilt from its items by GetInvoice.
              invoices.Add(this.GetInvoice(i));
            }
            if (invoices.Count > 0)
            {
                b2bInvoice.inv = invoices;
                lstb2bInvoice.Add(b2bInvoice);
            }
        }

        return lstb2bInvoice;
    }


    public HSNDataComplete GetHSNData(List<TransactionHeadListEntity> lst)
    {
        var hsnRoot = new HSNDataComplete();

        // B2B summary: uncancelled registered sales. The B2C summary below is built from the
        // uncancelled sales that are not registered.
        var transactionHeadListEntities = lst.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault() == false)
            .Where(x => x.Head.TransactionType == TransactionType.Sale && x.Head.MarkForGST &&
                (!string.IsNullOrEmpty(x.Partner?.GSTNumber) || (x.Partner == null && !string.IsNullOrEmpty(x.Head.GSTNumber)))).ToList();
        // Together, the two filters place each uncancelled sale marked for GST in exactly one
        // summary. A head with a partner is judged by the partner's GSTIN, and a head without one
        // is judged by its own GSTIN.
        var data = this.GetHSNDataPartial(transactionHeadListEntities);

        hsnRoot.hsn_b2b = data.ToArray();

        var transactionHeadListEntitiesB2C = lst.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault() == false)
            .Where(x => x.Head.TransactionType == TransactionType.Sale && x.Head.MarkForGST &&
                ((x.Partner != null && string.IsNullOrEmpty(x.Partner.GSTNumber)) || (x.Partner == null && string.IsNullOrEmpty(x.Head.GSTNumber)))).ToList();

        data = this.GetHSNDataPartial(transactionHeadListEntitiesB2C);

        hsnRoot.hsn_b2c = data.ToArray();
        return hsnRoot;
    }


    /// <summary>
    /// Emits one row per body line, then aggregates those rows by HSN code and rate. Rows with a
    /// null or blank code merge into one group per rate, and the description lookup reports that
    /// group as "Missing HSN".
    /// </summary>
    public IEnumerable<HSNData> GetHSNDataPartial(List<TransactionHeadListEntity> list)
    {
        var hsnData = new List<HSNData>();
        var num = 1;
        foreach (var head in list)
        {
            // The head's GSTNumber, PartnerId and StateCode are overwritten in place, as the other
            // builders do.
            head.Head.GSTNumber = head.Partner != null ? head.Partner.GSTNumber : head.Head.GSTNumber;
            head.Head.PartnerId = head.Partner != null ? head.Partner.Id : head.Head.PartyName;
            head.Head.StateCode = GetStateCode(head);
            // An intrastate head reports CGST and SGST with IGST null. An interstate head reports
            // IGST with CGST and SGST null.
            var isCompanyInvoice = head.Head.StateCode == CommonInfo.StoreStateCode;

            foreach (var body in this._manageTransactions.ListBody(head.Head.Id))
            {
                var itemDetail = GetItemDetail(body, head.Head.StateCode, head.Head.TransactionType);
                var iamt = itemDetail?.iamt ?? null;
                var camt = itemDetail?.camt ?? null;
                var samt = itemDetail?.samt ?? null;
                var taxableValue = itemDetail?.txval ?? 0;

                var hSNData = new HSNData
                {
                    num = num++,
                    hsn_sc = body.Body.HSNCode?.Trim(),
                    user_desc = body.Body.ProductName.Trim(),
                    uqc = body.Body.Unit,
                    qty = Math.Round(body.Body.Quantity, 2),
                    rt = Convert.ToDecimal(CommonFunc.GetEnumDescription((System.Enum)body.Body.GSTTaxSlab)),
                    txval = taxableValue,
                    iamt = isCompanyInvoice ? null : iamt.GetValueOrDefault(),
                    camt = isCompanyInvoice ? camt.GetValueOrDefault() : null,
                    samt = isCompanyInvoice ? samt.GetValueOrDefault() : null,
                    csamt = 0,
                    ReceiptNumber = head.Head.ReceiptNumber
                };
                hsnData.Add(hSNData);
            }
        }
        // Rows are aggregated by HSN code and rate, and renumbered from 1 in group order.
        num = 1;
        // The grouping key is the pair of HSN code and rate, so one HSN code sold at two rates
        // produces two rows.
        var gstWiseList = hsnData.GroupBy(x => (x.hsn_sc, x.rt));
        var hsnDataAgg = new List<HSNData>();
        foreach (var item in gstWiseList)
        {
            var hsnRowItem = new HSNData();
            hsnRowItem.num = num++;
            // Every row's csamt is 0, so the average is also 0.
            hsnRowItem.csamt = item.Average(x => x.csamt);
            hsnRowItem.hsn_sc = item.Key.hsn_sc;
            hsnRowItem.user_desc = item.FirstOrDefault()?.user_desc.Trim();
            // The first row's receipt number appears only in any error message that the lookup
            // records.
            hsnRowItem.desc = GetHSNDescription(item.Key.hsn_sc, item.FirstOrDefault().ReceiptNumber);
            hsnRowItem.uqc = item.FirstOrDefault()?.uqc;
            // Quantities are added across the whole group even if the rows use different units,
            // while uqc is taken from the first row.
            hsnRowItem.qty = item.Sum(x => x.qty);
            // The unit and user description come from the first row of the group.
            hsnRowItem.rt = item.FirstOrDefault().rt;
            hsnRowItem.txval = Math.Round(item.Sum(x => x.txval), 2);

            // Tax is recomputed per group from the taxable value of rows that carried a positive
            // tax, at the group's rate.
            var totalIGST = Math.Round(item.Where(x => (x.iamt ?? 0) > 0).Sum(x => x.txval), 2);
            var totalSGSTOrCGST = Math.Round(item.Where(x => (x.camt ?? 0) > 0).Sum(x => x.txval), 2);

            hsnRowItem.iamt = item.All(x => x.iamt == null) ? null
                : Math.Round((totalIGST * hsnRowItem.rt) / 100, 2,
                MidpointRounding.AwayFromZero);
            // The tax at the full rate is rounded with banker's rounding and then halved. For
            // example, a base of 150.55 at rate 18 gives 27.099, which rounds to 27.10, so CGST is
            // 13.55 and SGST is 13.55.
            hsnRowItem.camt = item.All(x => x.camt == null) ? null
                : Math.Round(Math.Round((totalSGSTOrCGST * hsnRowItem.rt) / 100, 2)
                / 2, 2, MidpointRounding.AwayFromZero);
            hsnRowItem.samt = item.All(x => x.samt == null) ? null
                : Math.Round(Math.Round((totalSGSTOrCGST * hsnRowItem.rt) / 100, 2)
                / 2, 2, MidpointRounding.AwayFromZero);

            hsnDataAgg.Add(hsnRowItem);
        }

        return hsnDataAgg;

    }

    public List<string> ErrorMessages { get; set; }

    /// <summary>
    /// Looks up an HSN description. A null or empty code returns "Missing HSN" without caching. A
    /// cached code returns its stored text. Otherwise a new HSNDetail is created and queried.
    /// </summary>
    public string GetHSNDescription(string hsnCode, string receiptNumber)
    {
        string HSNDescription = string.Empty;
        if (string.IsNullOrEmpty(hsnCode))
        {
            return "Missing HSN";
        }
        if (_hsnDescriptions.ContainsKey(hsnCode))
        {
            return _hsnDescriptions[hsnCode];
        }
        var hsnDetail = new HSNDetail(_fileConfigGst, _authenticationAPI);
        var response = hsnDetail.GetHSNDescription(hsnCode);
        var errorCodes = new ErrorCodes();
        var descriptionFromAPI = "";
        if (response != null)
        {
            if (response != null)
            {
                // A reported error is translated through ErrorCodes, cached as the description for
                // that code and logged once in ErrorMessages. Later groups with the same code get
                // the error text from the cache and add no further messages.
                if (response.Error?.Message != null)
                {
                    descriptionFromAPI = errorCodes.GetErrorDescription(response?.Error?.Message);
                    _hsnDescriptions.Add(hsnCode, descriptionFromAPI);
                    this.ErrorMessages.Add(descriptionFromAPI + " Error For HSNCode " + hsnCode
                        + ", For Receipt Number : " + receiptNumber);
                    return descriptionFromAPI;
                }
            }
        }
        // A null response or a response without data caches an empty description, so that code is
        // not queried again.
        HSNDescription = response?.Data?.hsnDesc?.Trim() ?? string.Empty;
        _hsnDescriptions.Add(hsnCode, HSNDescription);
        return HSNDescription;
    }

    /// <summary>
    /// Summarises invoice numbering for sales marked for GST. Cancelled heads are kept so they can
    /// be counted as cancelled.
    /// </summary>
    public GSTR1Models.doc_issue GetDocuIssue(List<TransactionHeadListEntity> lst)
    {
        var headList = lst.Where(x => x.Head.TransactionType == TransactionType.Sale && x.Head.MarkForGST).ToList();
        var settingDetail = _manageTransactionSetting.GetTransactionSetting(CommonInfo.SelectedCompanyId,
            TransactionType.Sale);
        // The global invoice prefix and postfix are written, from the company's sale setting or
        // from defaults, before the receipt numbers are sorted with ReceiptNumberComparer and
        // passed to ReplacePrefix in GetDeletedInvoices.
        if (settingDetail != null)
        {
            CommonInfo.INVOICE_PREFIX = settingDetail.InvoicePrefix;
            CommonInfo.INVOICE_POSTFIX = settingDetail.InvoicePostfix;
        }
        else
        {
            CommonInfo.INVOICE_PREFIX = CommonFunc.GetPrefix(TransactionType.Sale);
            CommonInfo.INVOICE_POSTFIX = CommonFunc.GetInvoicePostfix();
        }
        var receiptNumbers = headList.Select(x => x.Head.ReceiptNumber).ToList();
        receiptNumbers.Sort(new ReceiptNumberComparer());
        var docIssue = new GSTR1Models.doc_issue
        {
            DocDetails = new List<GSTR1Models.DocDetail>
            {
                new GSTR1Models.DocDetail
                {
                    // One DocDetail and one DocInfo cover the whole range of receipt numbers.
                    DocNum = 1,
                    Docs = new List<GSTR1Models.DocInfo> { GetDocInfo(headList, receiptNumbers) }
                }
            }
        };
        return docIssue;
    }

    /// <summary>
    /// Fills in the document range. From and To are the first and last sorted receipt numbers.
    /// Cancel is the number of cancelled heads plus the gaps in the numbering, and NetIssue is the
    /// number of uncancelled heads. For example, numbers 1, 2, 3 and 5 with one cancelled give
    /// Cancel 2, NetIssue 3 and TotalNum 5.
    /// </summary>
    private GSTR1Models.DocInfo GetDocInfo(List<TransactionHeadListEntity> list, List<string> listReceiptNumbes)
    {
        var deletedInvoices = 0;
        deletedInvoices = GetDeletedInvoices(listReceiptNumbes, deletedInvoices);
        var docInfo = new GSTR1Models.DocInfo
        {
            From = listReceiptNumbes.FirstOrDefault(),
            To = listReceiptNumbes.LastOrDefault(),
            Cancel = list.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault()).ToList().Count + deletedInvoices,
            NetIssue = list.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault() == false).ToList().Count,

        };
        docInfo.TotalNum = docInfo.Cancel + docInfo.NetIssue;
        docInfo.Num = 1;
        return docInfo;
    }

    /// <summary>
    /// Converts receipt numbers to integers with ReplacePrefix, then counts each integer between
    /// the smallest and largest that does not occur, adding that count to deletedInvoices.
    /// Duplicates do not create gaps, and an empty list returns the starting count unchanged.
    /// </summary>
    private static int GetDeletedInvoices(List<string> listReceiptNumbes, int deletedInvoices)
    {
        var listReceiptNumbesInt = listReceiptNumbes.Select(x => ReceiptNumberComparer.ReplacePrefix(x)).OrderBy(x => x).ToList();
        if (listReceiptNumbesInt.Count == 0)
        {
            return deletedInvoices;
        }
        var first = listReceiptNumbesInt.First();
        var last = listReceiptNumbesInt.Last();
        // Contains is a linear search, so the cost grows with the width of the range times the
        // number of receipts.
        for (int z = first; z <= last; z++)
        {
            if (!listReceiptNumbesInt.Contains(z))
            {
                deletedInvoices++;
            }
        }

        return deletedInvoices;
    }

    /// <summary>
    /// Resets the note counter so numbering starts at 1, and builds debit notes before credit
    /// notes. A counterparty with both kinds appears in two CDNR entries.
    /// </summary>
    public IEnumerable<CDNR> GetCDNR(List<TransactionHeadListEntity> lst)
    {
        _notsequence = 1;
        lst = lst.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault() == false).ToList();
        var CDNDetails = this.GetListFor(TransactionType.DebitNote, lst);
        var CRNDetails = this.GetListFor(TransactionType.CreditNote, lst);
        var cdnsList = new List<CDNR>();
        cdnsList.AddRange(CDNDetails);
        cdnsList.AddRange(CRNDetails);
        return cdnsList;
    }

    /// <summary>
    /// Same order and numbering as GetCDNR, but for notes to unregistered parties.
    /// </summary>
    public IEnumerable<CDNUR> GetCDNUR(List<TransactionHeadListEntity> lst)
    {
        _notsequence = 1;
        lst = lst.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault() == false).ToList();
        var CDNDetails = this.GetCDNURListFor(TransactionType.DebitNote, lst);
        var CRNDetails = this.GetCDNURListFor(TransactionType.CreditNote, lst);
        var cdnsList = new List<CDNUR>();
        cdnsList.AddRange(CDNDetails);
        cdnsList.AddRange(CRNDetails);
        return cdnsList;
    }

    /// <summary>
    /// Selects notes of one type to parties without a GSTIN and groups them by state, producing one
    /// CDNUR per state.
    /// </summary>
    private List<CDNUR> GetCDNURListFor(TransactionType transactionType, List<TransactionHeadListEntity> lst)
    {
        var listDN = lst.Where(x => x.Head.TransactionType == transactionType &&
                     x.Head.MarkForGST && ((x.Partner != null && string.IsNullOrEmpty(x.Partner.GSTNumber)) || (x.Partner == null && string.IsNullOrEmpty(x.Head.GSTNumber))))
             .ToList();
        listDN.ForEach(x => x.Head.PartnerId = x.Partner == null ? x.Head.PartyName : x.Partner.Id);
        // The grouping state is the partner's state code, or the head's own when there is no
        // partner. The pos written later comes from GetStateCode, which can use a shipping party
        // instead.
        listDN.ForEach(x => x.Head.StateCode = x.Partner == null ? x.Head.StateCode : x.Partner.StateCode);
        var allCDN = listDN.GroupBy(p => p.Head.StateCode);
        var cdns = new List<CDNUR>();
        foreach (var item in allCDN)
        {
            var cdn = GetCDNURSingle(item);
            cdns.Add(cdn);
        }
        return cdns;
    }

    /// <summary>
    /// Selects notes of one type to registered parties, copies the GSTIN and PartnerId onto each
    /// head, and produces one CDNR per PartnerId with all of that party's notes.
    /// </summary>
    private List<CDNR> GetListFor(TransactionType transactionType, List<TransactionHeadListEntity> lst)
    {
        var listCDN = lst.Where(x => x.Head.TransactionType == transactionType &&
                     x.Head.MarkForGST && (!string.IsNullOrEmpty(x.Partner?.GSTNumber) || (x.Partner == null && !string.IsNullOrEmpty(x.Head.GSTNumber)))).ToList();
        listCDN.ForEach(x => x.Head.PartnerId = x.Partner == null ? x.Head.PartyName : x.Partner.Id);
        listCDN.ForEach(x => x.Head.GSTNumber = x.Partner != null ? x.Partner.GSTNumber : x.Head.GSTNumber);
        var allCDN = listCDN.Where(p => !string.IsNullOrEmpty(p.Head.GSTNumber)).GroupBy(p => p.Head.PartnerId);
        CDNR cdnr = null;
        var cdns = new List<CDNR>();
        foreach (var item in allCDN)
        {
            cdnr = new CDNR();
            cdnr.ctin = item.First().Head.GSTNumber;
            cdnr.nt = this.GetNotes(item, transactionType);
            cdns.Add(cdnr);
        }
        return cdns;
    }

    /// <summary>
    /// Builds one note per head, each with its own rate-grouped items.
    /// </summary>
    private List<NoteOfflineJson> GetNotes(IGrouping<string, TransactionHeadListEntity> item, TransactionType transactionType)
    {
        List<NoteOfflineJson> notes = null;
        notes = new List<NoteOfflineJson>();
        foreach (var itemHead in item)
        {
            var stateCode = this.GetStateCode(itemHead);
            var invoice = this.GetNote(itemHead);
            invoice.itms = this.GetItems(itemHead.Head.Id, stateCode, itemHead.Head.TransactionType).ToList();
            notes.Add(invoice);
        }

        return notes;
    }

    /// <summary>
    /// nt_num comes from the running counter, not from the head's receipt number, so numbers depend
    /// on the order of calls and of the list.
    /// </summary>
    private NoteOfflineJson GetNote(TransactionHeadListEntity itemHead)
    {
        var note = new NoteOfflineJson();
        note.ntty = itemHead.Head.TransactionType == TransactionType.DebitNote ? "D" : "C";
        note.nt_num = _notsequence++.ToString();
        note.nt_dt = itemHead.Head.Date.ToString(Constant.DATE_FORMAT);
        note.val = Math.Round(itemHead.Head.TotalPrice, 2);
        note.rchrg = "N";
        note.inv_typ = "R";
        note.pos = this.GetStateCode(itemHead);
        return note;
    }

    private CDNUR GetCDNURSingle(IGrouping<string, TransactionHeadListEntity> item)
    {

        var cdnur = new CDNUR();
        // The note type, number and date describe the whole state group but are taken from its
        // first head.
        cdnur.ntty = item.FirstOrDefault().Head.TransactionType == TransactionType.DebitNote ? "D" : "C";
        cdnur.nt_num = _notsequence++.ToString();
        cdnur.nt_dt = item.FirstOrDefault().Head.Date.ToString(Constant.DATE_FORMAT);
        // Math.Round with no digit count rounds the summed totals to whole units using banker's
        // rounding. For example, 100.40 + 200.30 = 300.70 becomes 301.
        cdnur.val = Math.Round(item.Sum(x => x.Head.TotalPrice));
        cdnur.pos = this.GetStateCode(item.FirstOrDefault());
        cdnur.typ = "B2CL";
        // The group's items are the rate groups of each head joined end to end, so a rate can
        // appear more than once and num restarts for each head.
        cdnur.itms = this.GetItems(item);
        return cdnur;
    }

    /// <summary>
    /// Concatenates the items of every head in the group, each resolved with that head's own state.
    /// </summary>
    private List<ItemGSTR1Json> GetItems(IGrouping<string, TransactionHeadListEntity> item)
    {
        var itemsJson = new List<ItemGSTR1Json>();
        foreach (var itemHead in item)
        {
            var stateCode = this.GetStateCode(itemHead);
            var itemJson = this.GetItems(itemHead.Head.Id, stateCode, itemHead.Head.TransactionType).ToList();
            itemsJson.AddRange(itemJson);
        }

        return itemsJson;
    }

    public IEnumerable<B2CLInvoiceOfflineJson> GetB2CLInvoices(List<TransactionHeadListEntity> list)
    {
        // Resolves StateCode on every head in the list before filtering, so heads that are not
        // selected are changed too.
        list.ForEach(x => x.Head.StateCode = this.GetStateCode(x));
        // Keeps interstate sales to unregistered parties above 250000. These are the interstate
        // sales that the B2CS filter leaves out.
        var b2CLGrouped = list.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault() == false)
            .Where(x => x.Head.TransactionType == TransactionType.Sale
            && x.Head.MarkForGST
            && x.Head.StateCode != CommonInfo.StoreStateCode
            && string.IsNullOrEmpty(x.Partner?.GSTNumber) && (x.Partner != null || string.IsNullOrEmpty(x.Head.GSTNumber))
            && x.Head.TotalPrice > 250000).ToList()
        .GroupBy(p => p.Head.StateCode);
        var b2cLInvoices = new List<B2CLInvoiceOfflineJson>();
        foreach (var item in b2CLGrouped)
        {
            // A null or empty key can only come from a shipping party with no state code, because
            // other empty codes resolve to the store's state and fail the interstate test. Such
            // groups are skipped.
            if (!string.IsNullOrEmpty(item.Key))
            {
                var b2cLInvoice = new B2CLInvoiceOfflineJson();
                b2cLInvoice.pos = item.Key;
                List<InvoiceBaseOfflineJson> invoices = new();
                foreach (var itemHead in item)
                {
                    var invoice = this.GetInvoiceBase(itemHead);
                    if (invoice != null)
                    {
                        invoices.Add(invoice);
                    }
                }
                if (invoices.Count > 0)
                {
                    b2cLInvoice.b2cl = invoices;
                    b2cLInvoices.Add(b2cLInvoice);
                }
            }
        }
        return b2cLInvoices;
    }

    /// <summary>
    /// Returns a single NilSupply containing one zero-valued NilInvoice for each value
    /// CommonFunc.GetEnumValues gives for SupplyType.
    /// </summary>
    public List<NilSupply> GetNilSupplies()
    {
        var nilSupplies = new List<NilSupply>();
        List<NilInvoice> nilInvoices = new List<NilInvoice>();
        foreach (string supplyType in CommonFunc.GetEnumValues(typeof(SupplyType)))
        {
            var nilInvoice = this.GetNilInvoice(supplyType);
            nilInvoices.Add(nilInvoice);
        }
        nilSupplies.Add(new NilSupply
        {
            NilInvoices = nilInvoices
        });
        return nilSupplies;
    }

    public NilInvoice GetNilInvoice(string supplyType)
    {
        return new NilInvoice
        {
            expt_amt = 0.00M, ngsup_amt = 0.00M, nil_amt = 0.00M, sply_ty = supplyType
        };
    }

    /// <summary>
    /// Sums taxable value of the NIL_RATED lines of uncancelled invoices into four buckets:
    /// intrastate and interstate, for registered and unregistered sales. The unregistered list
    /// always uses SALE, whatever transactionType is passed.
    /// </summary>
    public Gstr1Nil GetNilRatedInvoice(List<TransactionHeadListEntity> lst, TransactionType transactionType)
    {
        // Inside the method, lst now refers to the filtered copy, while the caller's list is left
        // as it was.
        lst = lst.Where(x => x.Head.IsCancelledInvoice.GetValueOrDefault() == false).ToList();
        var listB2B = lst.Where(x => x.Head.TransactionType == transactionType &&
            x.Head.MarkForGST && (!string.IsNullOrEmpty(x.Partner?.GSTNumber) || (x.Partner == null && !string.IsNullOrEmpty(x.Head.GSTNumber))))
            .ToList();
        listB2B.ForEach(x => x.Head.GSTNumber = x.Partner != null ? x.Partner.GSTNumber : x.Head.GSTNumber);
        listB2B.ForEach(x => x.Head.PartnerId = x.Partner != null ? x.Partner.Id : x.Head.PartyName);
        listB2B.ForEach(x => x.Head.StateCode = this.GetStateCode(x));

        // Unregistered sales are kept when interstate and at most 250000, or at any amount when
        // the head's own StateCode already equals the store's, which is checked before
        // GetStateCode runs.
        var listB2C = lst.Where(x => x.Head.TransactionType == TransactionType.Sale &&
            string.IsNullOrEmpty(x.Partner?.GSTNumber) && string.IsNullOrEmpty(x.Head.GSTNumber)
                && x.Head.MarkForGST && ((x.Partner?.StateCode != CommonInfo.StoreStateCode ||
                (x.Partner == null && x.Head.StateCode != CommonInfo.StoreStateCode)) && x.Head.TotalPrice <= 250000
            || x.Head.StateCode == CommonInfo.StoreStateCode))
                            .ToList();

        listB2C.ForEach(x => x.Head.StateCode = this.GetStateCode(x));
        decimal amountIntraStateB2B = 0; decimal amountInterStateB2B = 0;
        // The returned value is the interstate total and the out argument is the intrastate total.
        amountInterStateB2B = this.GetNilRatedAmountInterStateAndIntraState(listB2B, out amountIntraStateB2B);
        decimal amountIntraStateB2C = 0; decimal amountInterStateB2C = 0;
        amountInterStateB2C = this.GetNilRatedAmountInterStateAndIntraState(listB2C, out amountIntraStateB2C);
        
        // Four rows in a fixed order: registered intrastate, registered interstate, unregistered
        // intrastate, and unregistered interstate.
        var gst1Nil = new Gstr1Nil()
        {
            inv = new List<Gstr1NilInvoice>
            {
                this.GetGSTRNilInvoiceForIntraState(amountIntraStateB2B, "INTRAB2B"),
                GetGSTRNilInvoiceForInterState(amountInterStateB2B, "INTRB2B"),
                this.GetGSTRNilInvoiceForIntraState(amountIntraStateB2C, "INTRAB2C"),
                GetGSTRNilInvoiceForInterState(amountInterStateB2C, "INTRB2C")
            }
        };
        return gst1Nil;
    }

    /// <summary>
    /// Adds up the nil-rated taxable values of all heads, starting both totals at zero.
    /// </summary>
    private decimal GetNilRatedAmountInterStateAndIntraState(List<TransactionHeadListEntity> lst, out decimal amountIntraState)
    {
        decimal amountInterState = 0;
        amountIntraState = 0;
        foreach (var head in lst)
        {
            GetNilRatedAmountInterStateAndIntraState(ref amountIntraState, ref amountInterState, head);
        }

        return amountInterState;
    }

    /// <summary>
    /// Adds the taxable value of each Tax0 line to the intrastate or interstate total based on the
    /// head's StateCode, which callers have already resolved. A head with no Tax0 lines adds
    /// nothing and records no receipt number.
    /// </summary>
    private void GetNilRatedAmountInterStateAndIntraState(ref decimal amountIntraState, ref decimal amountInterState, TransactionHeadListEntity head)
    {
        if (this._receiptNumberList == null)
        {
            _receiptNumberList = new List<string>();
        }
        var bodiesNil = this._manageTransactions.ListBody(head.Head.Id)
            .Where(x => x.Body.GSTTaxSlab == GSTTaxSlabEnum.Tax0).ToList();
        foreach (var body in bodiesNil)
        {
            var itemDetail = this.GetItemDetail(body, head.Head.StateCode, head.Head.TransactionType);
            if (head.Head.StateCode != CommonInfo.StoreStateCode)
            {
                amountInterState += itemDetail.txval;
            }
            else if (head.Head.StateCode == CommonInfo.StoreStateCode)
            {
                amountIntraState += itemDetail.txval;
            }
            if (this._receiptNumberList.Contains(head.Head.ReceiptNumber) == false)
            {
                this._receiptNumberList.Add(head.Head.ReceiptNumber);
            }
        }
    }

    /// <summary>
    /// Only nil_amt carries the amount, and the exempt and non-GST amounts stay zero.
    /// </summary>
    private static Gstr1NilInvoice GetGSTRNilInvoiceForInterState(decimal amount, string supplyType)
    {
        return new Gstr1NilInvoice
        {
            sply_ty = supplyType,
            expt_amt = 0.00M,
            nil_amt = amount,
            ngsup_amt = 0.00M
        };
    }

    /// <summary>
    /// Builds the same shape as the interstate version, and differs only in that it is an instance
    /// method.
    /// </summary>
    private Gstr1NilInvoice GetGSTRNilInvoiceForIntraState(decimal amount, string supplyType)
    {
        return new Gstr1NilInvoice
        {
            sply_ty = supplyType,
            expt_amt = 0.00M,
            nil_amt = amount,
            ngsup_amt = 0.00M
        };
    }
}
