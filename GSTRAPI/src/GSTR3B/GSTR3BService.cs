/*
 * Builds the GSTR-3B upload model for one period from a transaction list by reusing GSTR-1
 * results. Outward taxable totals come from the sec_sum of the GSTR-1 file summary, and nil-rated,
 * exempt and non-GST totals come from the GSTR-1 nil supplies. Inter-state rows come from the B2CS
 * and B2CL invoices of partners whose state code differs from CommonInfo.StoreStateCode, grouped
 * by pos. The inward section holds one default row, the zero-rated section is all zero, and
 * intr_ltfee and itc_elg are left null. The GSTIN and the store state come from static CommonInfo
 * values, not from the arguments.
 */
using Common;
using EntityLayer;
using GSTRAPI.GSTR3B.Models;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace GSTRAPI.GSTR3B
{
    public class GSTR3BService : IGSTR3BService
    {
        /// <summary>
        /// Supplies the GSTR-1 file summary whose sec_sum gives the outward totals.
        /// </summary>
        private IFileGSTR1Service _fileGSTR1Service;
        /// <summary>
        /// Supplies the B2B, B2CS and B2CL invoice groupings and the nil supplies.
        /// </summary>
        private IUploadGSTR1Service _uploadGSTR1Service;
        public GSTR3BService(IFileGSTR1Service fileGSTR1Service, IUploadGSTR1Service uploadGSTR1Service)
        {
            _fileGSTR1Service= fileGSTR1Service;
            _uploadGSTR1Service= uploadGSTR1Service;
        }

        /// <summary>
        /// Builds the summary from the same list for every section, for the period month and year.
        /// </summary>
        public UploadGSTR3BModel GetUploadGSTR3BModel(int month, int year, List<TransactionHeadListEntity> lst)
        {
            UploadGSTR3BModel uploadGSTR3BModel = new UploadGSTR3BModel();
            uploadGSTR3BModel.gstin = CommonInfo.GstNumber;
            // Month 4 gives "04" followed by the year's digits, the same format
            // GSTR3BAPI.PostPeriod builds.
            uploadGSTR3BModel.ret_period = month.ToString("00") + year.ToString();
            uploadGSTR3BModel.inward_Sup = GetInWardSupplyDetail(month, year, lst);
            uploadGSTR3BModel.sup_details = GetSupplyDetail(month, year, lst);
            uploadGSTR3BModel.inter_sup = GetInterStateSupplyDetail(month, year, lst);

            // intr_ltfee and itc_elg are never set here, so they stay null and drop out of the
            // posted body.
            return uploadGSTR3BModel;
        }

        private Inter_Sup GetInterStateSupplyDetail(int month, int year, List<TransactionHeadListEntity> lst)
        {
            Inter_Sup inter_Sup = new Inter_Sup();
            // Table 3.2 holds only supplies to unregistered buyers, composition dealers and UIN
            // holders. No composition dealer or UIN holder is recorded, so those two sections are
            // sent as empty arrays; sales to registered buyers stay out.
            inter_Sup.comp_details = new List<Comp_Details>().ToArray();

            // B2CS rows come first, then B2CL rows, so one pos can appear in two rows.
            inter_Sup.unreg_details = GetUnRegsisteredTaxDetails(month,year,lst).ToArray();
            inter_Sup.uin_details = new List<Uin_Details>().ToArray();
            return inter_Sup;

        }

        /// <summary>
        /// Sums the B2B invoices of out-of-state partners into one Uin_Details per distinct pos.
        /// For example, invoices with pos "A" whose iamt totals are 18 and 9 give one "A" row with
        /// iamt 27.
        /// </summary>
        private ICollection<Uin_Details> GetRegisteredTaxDetails(int month, int year, List<TransactionHeadListEntity> lst)
        {
            List<TransactionHeadListEntity> statewiseList = lst.Where(x => x.Partner.StateCode != CommonInfo.StoreStateCode).ToList();
            IEnumerable<B2BInvoice> b2bGRouped = _uploadGSTR1Service.GetB2BInvoices(statewiseList);

            Dictionary<string, Uin_Details> uin_DetailsDict = new Dictionary<string, Uin_Details>();
            decimal totalIAMT, totalTaxVal;
            totalIAMT = totalTaxVal = 0;

            foreach (B2BInvoice grp in b2bGRouped)
            {
                foreach (Invoice b2bItem in grp.b2b)
                {
                    // Both branches call GetTaxes. The first invoice for a pos creates its row,
                    // and later invoices add to it.
                    if (uin_DetailsDict.ContainsKey(b2bItem.pos))
                    {
                        GetTaxes(out totalIAMT, out totalTaxVal, b2bItem);

                        Uin_Details details = uin_DetailsDict[b2bItem.pos];
                        details.iamt = details.iamt + totalIAMT;
                        details.txVal = details.txVal + totalTaxVal;
                    }
                    else
                    {
                        GetTaxes(out totalIAMT, out totalTaxVal, b2bItem);

                        var detail = new Uin_Details();
                        detail.iamt = totalIAMT;
                        detail.txVal = totalTaxVal;
                        detail.pos = b2bItem.pos;
                        
                        uin_DetailsDict.Add(b2bItem.pos, detail);
                    }
                }
            }

            return uin_DetailsDict.Values.ToList();
            

        }
        /// <summary>
        /// Both outs restart at zero, so each call gives one invoice's totals. A null iamt counts
        /// as zero, while txval is always added.
        /// </summary>
        private void GetTaxes(out decimal totalIAMT, out decimal totalTaxVal, Invoice b2bItem)
        {
            totalIAMT = totalTaxVal = 0;
            foreach (Item item in b2bItem.items)
            {
                foreach (var itemDetail in item.itm_det)
                {
                    totalIAMT = totalIAMT + (itemDetail.iamt.HasValue ? itemDetail.iamt.Value : 0);
                    totalTaxVal = totalTaxVal + itemDetail.txval;
                }
            }
        }

        private ICollection<Unreg_Details>  GetUnRegsisteredTaxDetails(int month, int year, List<TransactionHeadListEntity> lst)
        {
            // Only partners whose StateCode differs from the store's are kept, so same-state sales
            // never reach this table.
            List<TransactionHeadListEntity> statewiseList = lst.Where(x => x.Partner.StateCode != CommonInfo.StoreStateCode).ToList();
            IEnumerable<B2CSInvoice> b2csGRouped = _uploadGSTR1Service.GetB2CSInvoices(statewiseList);
            List<Unreg_Details> unRegDetailsList = new List<Unreg_Details>();
            // B2CS entries that share a pos collapse into one row.
            foreach (IGrouping<string, B2CSInvoice> item in b2csGRouped.GroupBy(x => x.pos))
            {
                var grp = GetUnRegisteredTaxDetailForB2CS(item);
                unRegDetailsList.Add(grp);
            }

            IEnumerable<B2CLInvoice> b2clGRouped = _uploadGSTR1Service.GetB2CLInvoices(statewiseList);
            foreach (IGrouping<string, B2CLInvoice> item in b2clGRouped.GroupBy(x => x.pos))
            {
                var grp = GetUnRegisteredTaxDetailForB2CL(item);
                unRegDetailsList.Add(grp);
            }

            return unRegDetailsList;
        }

        

        /// <summary>
        /// Walks every b2cl invoice, item and item detail in the group. For example, details with
        /// iamt 5, null and 3 and txval 100, 50 and 60 give iamt 8 and txval 210.
        /// </summary>
        private static Unreg_Details GetUnRegisteredTaxDetailForB2CL(IGrouping<string, B2CLInvoice> b2CLInvoices)
        {
            decimal iamt = 0;
            decimal txVal = 0;
            foreach (B2CLInvoice item in b2CLInvoices)
            {
                foreach (InvoiceBase invoice in item.b2cl)
                {
                    foreach (var invoiceItem in invoice.items)
                    {
                        foreach (var itemDetail in invoiceItem.itm_det)
                        {
                            iamt = iamt + (itemDetail.iamt.HasValue ? itemDetail.iamt.Value : 0);
                            txVal = txVal + itemDetail.txval;
                        }
                    }
                }
            }           

            return new Unreg_Details { pos = b2CLInvoices.Key, iamt = iamt, txval =txVal };
        }

        /// <summary>
        /// B2CS entries carry their amounts directly, so the group is summed without going into
        /// items; a null iamt counts as zero.
        /// </summary>
        private Unreg_Details GetUnRegisteredTaxDetailForB2CS(IGrouping<string, B2CSInvoice> item)
        {
            decimal iamt = item.Sum(x => x.iamt == null ? 0 : x.iamt.Value);
            decimal txVal = item.Sum(x => x.txval);
            return new Unreg_Details { pos = item.Key, iamt = iamt, txval = txVal };
        }

        /// <summary>
        /// Adds the four totals over every sec_sum entry, counting each null as zero; an empty
        /// sec_sum gives all zeros.
        /// </summary>
        private void GetTotalTaxes(FileGSTR1Model fileGSTR1Model, out decimal totalTaxVal, out decimal totalIGST, out decimal totalSGST, out decimal totalCGST)
        {
            totalIGST = 0;
            totalSGST = 0;
            totalCGST = 0;
            totalTaxVal = 0;

            foreach (var entity in fileGSTR1Model.sec_sum)
            {
                totalIGST = totalIGST + (entity.ttl_igst.HasValue ? entity.ttl_igst.Value : 0);
                totalSGST = totalSGST + (entity.ttl_sgst.HasValue ? entity.ttl_sgst.Value : 0);
                totalCGST = totalCGST + (entity.ttl_cgst.HasValue ? entity.ttl_cgst.Value : 0);
                totalTaxVal = totalTaxVal + (entity.ttl_val.HasValue ? entity.ttl_val.Value : 0);
            }

        }

        /// <summary>
        /// isup_rev is left null; the other four sections are filled.
        /// </summary>
        private GSTRAPI.GSTR3B.Models.Sup_Details GetSupplyDetail(int month, int year, List<TransactionHeadListEntity> lst)
        {
            GSTRAPI.GSTR3B.Models.Sup_Details detail = new Models.Sup_Details();

            detail.osup_det = GetOutwardSupply(month, year, lst);
            // The nil-rated, exempt and non-GST totals are those of the GSTR-1 nil supplies.
            detail.osup_nil_exmp = GetOutwardNilSupply();
            detail.osup_nongst = GetOutwardNonGSTSupply();
            detail.osup_zero = GetOutwardZeroSupply();

            return detail;

        }

        /// <summary>
        /// No export or SEZ supply is recorded, so the zero-rated section is all zero.
        /// </summary>
        private Osup_Zero? GetOutwardZeroSupply()
        {
            return new Osup_Zero();
        }

        /// <summary>
        /// Sums ngsup_amt over all nil invoices; with no nil invoices the total is zero.
        /// </summary>
        private Osup_Nongst? GetOutwardNonGSTSupply()
        {
            return new Osup_Nongst { txval = GetNilInvoices().Sum(x => x.ngsup_amt) };
        }

        /// <summary>
        /// Each invoice adds nil_amt plus expt_amt. Amounts of 100 and 50 on one invoice and 0 and
        /// 20 on another give 170.
        /// </summary>
        private Osup_Nil_Exmp? GetOutwardNilSupply()
        {
            return new Osup_Nil_Exmp { txval = GetNilInvoices().Sum(x => x.nil_amt + x.expt_amt) };
        }

        /// <summary>
        /// Flattens the NilInvoices of every nil supply. It takes no month, year or list, so it
        /// yields whatever GetNilSupplies returns, fetched again on each call.
        /// </summary>
        private IEnumerable<Nill.NilInvoice> GetNilInvoices()
        {
            return _uploadGSTR1Service.GetNilSupplies().SelectMany(x => x.NilInvoices);
        }

        private Osup_Det GetOutwardSupply(int month, int year, List<TransactionHeadListEntity> lst)
        {
            // The same month, year and list are passed on to the GSTR-1 file summary.
            FileGSTR1Model fileGSTR1Model = _fileGSTR1Service.GetFileGSTR1(month, year, lst);
            GetTotalTaxes(fileGSTR1Model, out decimal totalTaxVal, out decimal totalIGST, out decimal totalSGST, out decimal totalCGST);

            // txval takes the summed ttl_val, the three tax amounts map from ttl_igst, ttl_cgst
            // and ttl_sgst, and csamt is always zero.
            return new Osup_Det { txval = totalTaxVal, iamt = totalIGST, camt = totalCGST, samt = totalSGST, csamt = 0 };
        }

        private Inward_Sup GetInWardSupplyDetail(int month, int year, List<TransactionHeadListEntity> lst)
        {
            Inward_Sup inward_Sup = new Inward_Sup();           
            inward_Sup.isup_details = GetSupplyDetails(month, year, lst).ToArray();
            return inward_Sup;
        }

        /// <summary>
        /// Returns one Isup_Details with default values, whatever the month, year and list.
        /// </summary>
        private ICollection<Isup_Details> GetSupplyDetails(int month, int year, List<TransactionHeadListEntity> lst)
        {
            var model = new List<Isup_Details>();
            model.Add(new Isup_Details());
            return model;

        }
    }
}
