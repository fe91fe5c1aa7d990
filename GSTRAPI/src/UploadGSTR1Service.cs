/*
 * Builds the sections of a GSTR-1 return (B2B, B2CL and B2CS invoices, an HSN summary and a nil
 * return) from a list of transaction heads. It fetches each invoice's lines through the injected
 * transaction manager. GetIAMT and GetSAMT split each line's GST by comparing the buyer's state
 * code with CommonInfo.StoreStateCode: a different state gives integrated tax only, and the same
 * state gives equal state and central halves. GetItemDetail, the B2CS builders and the HSN summary
 * reuse that split. No method changes the instance's fields, so the public methods can be called
 * in any order.
 */
using Aldavel.GenerateHtml;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GSTRAPI
{
    public class UploadGSTR1Service : IUploadGSTR1Service
    {
        /// <summary>
        /// Source of the invoice lines, looked up by head id; every section builder calls ListBody
        /// again for each head it reports.
        /// </summary>
        private IManageTransactions _manageTransactions;
        private int _notsequence = 1;
        public UploadGSTR1Service(IManageTransactions manageTransactions)
        {
            _manageTransactions = manageTransactions;
        }
        /// <summary>
        /// Gets the tax for one line from the buyer's state code. Exactly one of iamt or samt/camt
        /// is non-zero unless the line's tax is zero, and cess is always 0.
        /// </summary>
        public ItemDetail GetItemDetail(TransactionBodyListEntity bodyItem, string partnerStateCode)
        {
            decimal iamt = GetIAMT(bodyItem.Body.Price, bodyItem.Body.Quantity, bodyItem.Body.Discount, bodyItem.Body.DiscountType, partnerStateCode, bodyItem.Product.GSTTaxSlab, bodyItem.Product.IsTaxIncludedInSellPrice);
            decimal samt = GetSAMT(bodyItem.Body.Price, bodyItem.Body.Quantity, bodyItem.Body.Discount, bodyItem.Body.DiscountType, partnerStateCode, bodyItem.Product.GSTTaxSlab, bodyItem.Product.IsTaxIncludedInSellPrice);
            // Central tax always equals the rounded state tax, so a same-state line reports its
            // tax as two equal halves.
            decimal camt = samt;
            // The taxable value is the line's amount without tax, as the offline JSON has it: with
            // price 100 without tax, quantity 2 and 18%, txval is 200 (and the tax 36 on top); with
            // 118 including tax, quantity 1, txval is 100.
            decimal txval = CommonCalucation.GetSumPrice(bodyItem, bodyItem.Body.Quantity.ToString(), true, true, bodyItem.Body.Discount.ToString(), TransactionType.Sale);
            return new ItemDetail()
            {
                txval = Math.Round(txval, 2),


                csamt = 0,
                samt = samt,
                camt = camt,
                iamt = iamt,
                rt = Convert.ToDecimal(bodyItem.Product.GSTTaxSlab.GetEnumDescription())
            };
        }
        /// <summary>
        /// Halves are rounded away from zero, so if GetGSTPerItem returns 0.05, the half 0.025
        /// becomes 0.03. State plus central tax then reports 0.06, one paisa more than the line's
        /// tax. A tax of 36 gives 18 and 18 exactly.
        /// </summary>
        private static decimal GetSAMT(decimal price, decimal quantity, decimal discount, DiscountTypeEnum discountTypeEnum, string partnerStateCode, GSTTaxSlabEnum gstTaxSlab, bool isTaxIncludedInPrice)
        {
            if (partnerStateCode != CommonInfo.StoreStateCode)
                return decimal.Zero;
            // The state share is half the line's tax, rounded as the offline JSON rounds it.
            return Math.Round(CommonFunc.GetGSTPerItem(price, isTaxIncludedInPrice, quantity, gstTaxSlab, discount, discountTypeEnum, true) / 2, 2, MidpointRounding.AwayFromZero);
        }
        /// <summary>
        /// Unlike GetSAMT, the integrated amount is not rounded here. A partner state code that is
        /// null or empty differs from the store's code, so it counts as inter-state.
        /// </summary>
        private static decimal GetIAMT(decimal price, decimal quantity, decimal discount, DiscountTypeEnum discountTypeEnum, string partnerStateCode, GSTTaxSlabEnum gstTaxSlab, bool isTaxIncludedInPrice)
        {
            if (partnerStateCode == CommonInfo.StoreStateCode)
                return decimal.Zero;
            return CommonFunc.GetGSTPerItem(price, isTaxIncludedInPrice, quantity, gstTaxSlab, discount, discountTypeEnum, true);
        }
        public IEnumerable<B2CSInvoice> GetB2CSInvoices(List<TransactionHeadListEntity> list)
        {
            // Small unregistered sales are invoices with no buyer GSTIN that are marked for GST.
            // Every same-state sale qualifies; an out-of-state sale qualifies only when its total
            // is at most 250000. Larger out-of-state sales are reported by GetB2CLInvoices.
            var listInvoices = list.Where(x => string.IsNullOrEmpty(x.Partner.GSTNumber) && ((x.Head.MarkForGST &&
                (((x.Partner.StateCode != CommonInfo.StoreStateCode && x.Head.TotalPrice <= 250000)) || (x.Partner.StateCode == CommonInfo.StoreStateCode)))))
                .ToList();
            var b2csInvoices = new List<B2CSInvoice>();
            // Transaction type is not filtered here. Each head's own type is passed to
            // GetSumPrice, and its lines are emitted one entry per line, without grouping or
            // rounding of txval.
            foreach (var item in listInvoices)
            {

                foreach (var bodyItem in _manageTransactions.ListBody(item.Head.Id))
                {
                    var iamt = GetIAMT(bodyItem.Body.Price, bodyItem.Body.Quantity, bodyItem.Body.Discount, bodyItem.Body.DiscountType, item.Partner.StateCode, bodyItem.Product.GSTTaxSlab, bodyItem.Product.IsTaxIncludedInSellPrice);
                    var samt = GetSAMT(bodyItem.Body.Price, bodyItem.Body.Quantity, bodyItem.Body.Discount, bodyItem.Body.DiscountType, item.Partner.StateCode, bodyItem.Product.GSTTaxSlab, bodyItem.Product.IsTaxIncludedInSellPrice);
                    // Each invoice line becomes its own entry, its taxable value the line's amount
                    // without tax.
                    var invoice = new B2CSInvoice()
                    {
                        pos = item.Partner.StateCode,
                        sply_ty = GetSupplyType(item.Partner.StateCode),
                        typ = "OE",
                        txval = CommonCalucation.GetSumPrice(bodyItem, bodyItem.Body.Quantity.ToString(), true, true, bodyItem.Body.Discount.ToString(), item.Head.TransactionType),
                        iamt = iamt,
                        camt = samt,
                        csamt = 0,
                        samt = samt,
                        rt = (Convert.ToDecimal(bodyItem.Product.GSTTaxSlab.GetEnumDescription()))
                    };

                    b2csInvoices.Add(invoice);
                }
            }
            return b2csInvoices;
        }

        /// <summary>
        /// Selects invoices without a buyer GSTIN whose MarkForGST flag is false, using the same
        /// 250000 rule for out-of-state sales. It then collapses their lines into one entry per
        /// state and rate.
        /// </summary>
        public IEnumerable<B2CSInvoiceForOfflineJSON> GetB2CSInvoicesForOfflineJson(List<TransactionHeadListEntity> list)
        {
            var listInvoices = list.Where(x => string.IsNullOrEmpty(x.Partner.GSTNumber) && ((!x.Head.MarkForGST &&
                (((x.Partner.StateCode != CommonInfo.StoreStateCode && x.Head.TotalPrice <= 250000)) || (x.Partner.StateCode == CommonInfo.StoreStateCode)))))
                .ToList();
            var b2CSInvoicesFinal = new List<B2CSInvoiceForOfflineJSON>();
            // Grouping by the buyer's state first makes every line in a group share one pos and
            // supply type. The stateCode passed to GetIAMT and GetSAMT is then the same as the
            // partner's own.
            foreach (var stateWise in listInvoices.GroupBy(x => x.Partner.StateCode))
            {
                var b2csInvoices = new List<B2CSInvoiceForOfflineJSON>();
                string stateCode = stateWise.Key;
                foreach (var item in stateWise)
                {
                    foreach (var bodyItem in _manageTransactions.ListBody(item.Head.Id))
                    {
                        var iamt = GetIAMT(bodyItem.Body.Price, bodyItem.Body.Quantity, bodyItem.Body.Discount, bodyItem.Body.DiscountType, stateCode,
                            bodyItem.Product.GSTTaxSlab
                            ,
                            bodyItem.Product.IsTaxIncludedInSellPrice
                            );
                        var samt = GetSAMT(bodyItem.Body.Price, bodyItem.Body.Quantity, bodyItem.Body.Discount, bodyItem.Body.DiscountType, stateCode, bodyItem.Product.GSTTaxSlab, bodyItem.Product.IsTaxIncludedInSellPrice);
                        var invoice = new B2CSInvoiceForOfflineJSON()
                        {
                            pos = stateCode,
                            sply_ty = GetSupplyType(stateCode),
                            typ = "OE",
                            txval = CommonCalucation.GetSumPrice(bodyItem, bodyItem.Body.Quantity.ToString(), true, true, bodyItem.Body.Discount.ToString(), item.Head.TransactionType),
                            iamt = iamt,
                            camt = samt,
                            csamt = 0,
                            samt = samt,
                            rt = (Convert.ToDecimal(bodyItem.Product.GSTTaxSlab.GetEnumDescription()))
                        };

                        b2csInvoices.Add(invoice);
                    }
                }
                // Lines are built per state before GroupRateWise merges them. Summing the already
                // split iamt, samt and camt keeps each state's rounding per line rather than per
                // total.
                GroupRateWise(b2CSInvoicesFinal, b2csInvoices, stateCode);
            }
            return b2CSInvoicesFinal;
        }

        /// <summary>
        /// Appends one entry per distinct rate to the shared final list. For example, two lines at
        /// rate 18 with txval 100 and 50 become one entry with txval 150 and the summed taxes.
        /// </summary>
        private void GroupRateWise(List<B2CSInvoiceForOfflineJSON> b2CSInvoicesFinal, List<B2CSInvoiceForOfflineJSON> b2CSInvoices, string stateCode)
        {
            foreach (var item in b2CSInvoices.GroupBy(x=>x.rt))
            {
                var finalInvoice = new B2CSInvoiceForOfflineJSON()
                {
                    pos = stateCode,
                    sply_ty = GetSupplyType(stateCode),
                    typ = "OE",
                    rt = item.Key,
                    txval = item.Sum(x => x.txval),
                    iamt = item.Sum(x => x.iamt),
                    camt = item.Sum(x => x.camt),
                    csamt = 0,
                    samt = item.Sum(x => x.samt),
                };
                b2CSInvoicesFinal.Add(finalInvoice);
            }
        }

        /// <summary>
        /// "INTRA" only when the place of supply equals the store's state code; anything else,
        /// including null or empty, is "INTER".
        /// </summary>
        private string GetSupplyType(string pos)
        {
            if (pos == CommonInfo.StoreStateCode)
                return "INTRA";
            return "INTER";
        }
        /// <summary>
        /// Omits inv_typ and pos, because GetB2CLInvoices records the place of supply once per
        /// state group.
        /// </summary>
        private InvoiceBase GetInvoiceBase(TransactionHeadListEntity item)
        {
            return new InvoiceBase()
            {
                val = item.Head.TotalPrice,
                inum = item.Head.ReceiptNumber,
                idt = item.Head.Date,
                items = GetItems(item.Head.Id, item.Partner.StateCode)
            };
        }
        /// <summary>
        /// Full invoice form for B2B entries: type "R" and the buyer's state as place of supply,
        /// with items split by that same state.
        /// </summary>
        private Invoice GetInvoice(TransactionHeadListEntity item)
        {
            return new Invoice()
            {
                val = item.Head.TotalPrice,
                inv_typ = "R",
                inum = item.Head.ReceiptNumber,
                idt = item.Head.Date,
                pos = item.Partner.StateCode,
                items = GetItems(item.Head.Id, item.Partner.StateCode)
            };
        }
        /// <summary>
        /// Numbers the lines from 1 within each call, so each invoice restarts at 1. Each Item
        /// carries a list holding a single ItemDetail.
        /// </summary>
        public List<Item> GetItems(string headId, string partnerStateCode)
        {
            List<Item> items = new List<Item>();
            var num = 1;
            foreach (var item in _manageTransactions.ListBody(headId))
            {
                Item item1 = new Item();
                var itemDetail = GetItemDetail(item, partnerStateCode);
                item1.num = num++;
                item1.itm_det = new List<ItemDetail>() { itemDetail };
                items.Add(item1);
            }
            return items;
        }
        /// <summary>
        /// An empty return: grand totals are zero and only the nil-supply section is filled.
        /// </summary>
        public SaveGSTR1 NillReturn(int month, int year)
        {
            return new SaveGSTR1()
            {
                gstin = CommonInfo.GstNumber,
                fp = month.ToString("00") + year.ToString(),
                gt = 0,
                cur_gt = 0,
                nil = GetNilSupplies()
            };
        }
        /// <summary>
        /// Only sales marked for GST count, and the buyer must have a GSTIN. The first filter drops
        /// empty strings and the second also drops null. The invoices are then grouped by the
        /// head's partner id.
        /// </summary>
        public IEnumerable<B2BInvoice> GetB2BInvoices(List<TransactionHeadListEntity> lst)
        {
            var list = lst.Where(x => x.Head.TransactionType == TransactionType.Sale && x.Head.MarkForGST && x.Partner.GSTNumber != "").ToList();
            var invoicesByPartner = list.Where(p => !string.IsNullOrEmpty(p.Partner.GSTNumber)).GroupBy(p => p.Head.PartnerId);
            var lstB2BInvoices = new List<B2BInvoice>();
            foreach (var item in invoicesByPartner)
            {
                var b2b = new B2BInvoice();
                // The buyer GSTIN comes from the first row whose partner id matches the group key.
                // If none matches, ctin stays null.
                b2b.ctin = list.Where(x => x.Partner.Id == item.Key)?.FirstOrDefault()?.Partner.GSTNumber;
                var invoices = new List<Invoice>();
                foreach (var innerItem in item)
                {
                    invoices.Add(GetInvoice(innerItem));
                }
                b2b.b2b = invoices;

                lstB2BInvoices.Add(b2b);
            }
            return lstB2BInvoices;
        }

        /// <summary>
        /// Uses the same sales as GetB2BInvoices and merges every line of those invoices by product
        /// HSN code.
        /// </summary>
        public IEnumerable<HSNData> GetHSNData(List<TransactionHeadListEntity> lst)
        {
            var list = lst.Where(x => x.Head.TransactionType == TransactionType.Sale && x.Head.MarkForGST && x.Partner.GSTNumber != "").ToList();

            // The lines are fetched lazily, with one ListBody call per head, when the grouping
            // below first enumerates them.
            var allBodyItems = list.SelectMany(x => _manageTransactions.ListBody(x.Head.Id));

            var hsnDataGroup = allBodyItems.GroupBy(p => p.Product.HSNCode);
            // ToDictionary throws if two heads share an Id. Each line's buyer state is looked up
            // by its TransactionId, which must be one of these head ids.
            var partnerStateCodes = list.ToDictionary(x => x.Head.Id, x => x.Partner.StateCode);
            var hsnDatas = new List<HSNData>();

            foreach (var item in hsnDataGroup)
            {
                var hsnData = new HSNData();
                hsnData.hsn_sc = item.Key;
                // The description is the product name of the group's first line.
                hsnData.desc = item?.FirstOrDefault()?.Product.Name;
                // Every HSN row uses the unit "NOS", and qty adds the raw line quantities.
                hsnData.uqc = "NOS";
                hsnData.qty = item.Sum(x => x.Body.Quantity);
                // Each line's tax is split by its own buyer's state, as in the invoices.
                hsnData.txval = item.Sum(x => GetItemDetail(x, partnerStateCodes[x.Body.TransactionId])?.txval ?? 0);
                // Each sum calls GetItemDetail again for every line. The four totals are therefore
                // built from separate but identical per-line computations.
                hsnData.iamt = item.Sum(x => GetItemDetail(x, partnerStateCodes[x.Body.TransactionId])?.iamt ?? 0);
                hsnData.camt = item.Sum(x => GetItemDetail(x, partnerStateCodes[x.Body.TransactionId])?.camt ?? 0);
                hsnData.samt = item.Sum(x => GetItemDetail(x, partnerStateCodes[x.Body.TransactionId])?.samt ?? 0);
                hsnData.csamt = 0;

                hsnDatas.Add(hsnData);
            }
            return hsnDatas;
        }

  

        /// <summary>
        /// These are sales marked for GST to buyers without a GSTIN in another state, with a total
        /// above 250000. This is the complement of the out-of-state rule in GetB2CSInvoices.
        /// </summary>
        public IEnumerable<B2CLInvoice> GetB2CLInvoices(List<TransactionHeadListEntity> list)
        {
            var largeSales = list.Where(x => x.Head.TransactionType == TransactionType.Sale && x.Head.MarkForGST && x.Partner.StateCode != CommonInfo.StoreStateCode && string.IsNullOrEmpty(x.Partner.GSTNumber) && x.Head.TotalPrice > 250000).ToList();

            var b2CLInvoice = largeSales.GroupBy(p => p.Partner.StateCode);
            var b2CLInvoices = new List<B2CLInvoice>();
            foreach (var item in b2CLInvoice)
            {
                // A null or empty state code passes the filter above whenever the store's code is
                // set. Such invoices are dropped here instead of forming a group without a place
                // of supply.
                if (!string.IsNullOrEmpty(item.Key))
                {
                    var invoice = new B2CLInvoice();
                    invoice.pos = item.Key;
                    var b2CLs = new List<InvoiceBase>();

                    foreach (var innerItem in item)
                    {
                        b2CLs.Add(GetInvoiceBase(innerItem));
                    }
                    invoice.b2cl = b2CLs;
                    b2CLInvoices.Add(invoice);
                }
            }
            return b2CLInvoices;
        }

        /// <summary>
        /// Returns one NilSupply holding one zeroed NilInvoice for each value that
        /// CommonFunc.GetEnumValues yields for SupplyType.
        /// </summary>
        public List<Nill.NilSupply> GetNilSupplies()
        {
            List<Nill.NilSupply> nilSupplies = new List<Nill.NilSupply>();

            List<Nill.NilInvoice> nilInvoices = new List<Nill.NilInvoice>();
            foreach (var supplyType in CommonFunc.GetEnumValues(typeof(SupplyType)))
            {
                Nill.NilInvoice nilInvoice = GetNilInvoice(supplyType);
                nilInvoices.Add(nilInvoice);
            }

            nilSupplies.Add(new Nill.NilSupply() { NilInvoices = nilInvoices });

            return nilSupplies;
        }

        /// <summary>
        /// All three amounts are zero, so the entry only states the supply type.
        /// </summary>
        public Nill.NilInvoice GetNilInvoice(string supplyType)
        {
            return new Nill.NilInvoice()
            {
                expt_amt = 0,
                ngsup_amt = 0,
                nil_amt = 0,
                sply_ty = supplyType
            };
        }
    }
}
