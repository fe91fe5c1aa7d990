/*
 * Builds the GSTR-1 filing summary for one return period. GetFileGSTR1 puts the GST number and the
 * period on a model, and its sec_sum holds one total for each of three sections: b2b, b2cl and
 * b2cs. Each section builder asks the injected upload service to group the transactions for its
 * section. A matching GetTotalTaxes helper then sums the amounts and hands them back through out
 * parameters. The B2B and B2CL helpers walk invoices, their items and each item's details, while
 * B2CS rows carry their amounts directly.
 */
using EntityLayer;
using GSTRAPI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GSTRAPI
{
    public class FileGSTR1Service : IFileGSTR1Service
    {
        /// <summary>
        /// The only state kept between calls; GetB2BInvoices, GetB2CLInvoices and GetB2CSInvoices
        /// on it decide which transactions fall into each section.
        /// </summary>
        private IUploadGSTR1Service _uploadGSTR1Service;
        public FileGSTR1Service(IUploadGSTR1Service uploadGSTR1Service)
        {
            _uploadGSTR1Service = uploadGSTR1Service;
        }
        public FileGSTR1Model GetFileGSTR1(int month, int year, List<TransactionHeadListEntity> lst)
        {
            // ret_period is the month padded to two digits followed by the year's digits, so month
            // 3 gives "03" and month 12 stays "12".
            return new FileGSTR1Model
            {
                gstin = Common.CommonInfo.GstNumber,
                ret_period = month.ToString("00") + year.ToString(),
                newSumFlag = true,
                sec_sum = GetSecSum(lst)
            };
        }

        /// <summary>
        /// The array order is fixed as b2b, b2cl, b2cs, and each section is present even when it
        /// has no invoices (ttl_rec 0 and all totals 0).
        /// </summary>
        private SecSumModel[] GetSecSum(List<TransactionHeadListEntity> lst)
        {
            var lstB2BInvoice = new List<SecSumModel>
            {
                GetB2BSecSumModel(lst),
                GetB2CLSecSumModel(lst),
                GetB2CSSecSumModel(lst)
            };
            return lstB2BInvoice.ToArray();
        }

        private SecSumModel GetB2CSSecSumModel(List<TransactionHeadListEntity> lst)
        {
            var lstB2CS = _uploadGSTR1Service.GetB2CSInvoices(lst);
            decimal iamt = 0,camt=0, samt = 0, txval = 0;
            // The zeros above only satisfy definite assignment, since the helper resets every out
            // value before summing.
            GetTotalTaxesB2CS(lstB2CS,out iamt, out camt, out samt, out txval);
            // ttl_tax is the integrated amount plus twice the central amount, so samt is not added
            // in; with iamt 10, camt 5 and samt 5 it gives 20.
            return new SecSumModel
            {
                sec_nm = "b2cs",
                ttl_rec = lstB2CS.Count(),
                ttl_igst = iamt,
                ttl_cgst = camt,
                ttl_sgst = samt,
                ttl_tax = iamt + (2 * camt),
                ttl_val = txval
            };
        }

        private SecSumModel GetB2CLSecSumModel(List<TransactionHeadListEntity> lst)
        {
            var lstB2CL = _uploadGSTR1Service.GetB2CLInvoices(lst);
            decimal iamt = 0, camt = 0, samt = 0, txval = 0;
            GetTotalTaxesB2CL(lstB2CL, out iamt, out camt, out samt, out txval);
            return new SecSumModel
            {
                sec_nm = "b2cl",
                ttl_rec = lstB2CL.Count(),
                ttl_igst = iamt,
                ttl_cgst = camt,
                ttl_sgst = samt,
                ttl_tax = iamt + (2 * camt),
                ttl_val = txval
            };
        }

        private SecSumModel GetB2BSecSumModel(List<TransactionHeadListEntity> lst)
        {
            var lstB2BInvoice = _uploadGSTR1Service.GetB2BInvoices(lst);

            decimal iamt = 0, camt = 0, samt = 0,txval=0;
            GetTotalTaxesB2B(lstB2BInvoice,out iamt, out camt, out samt, out txval);
            // ttl_rec counts the grouped B2B entries returned by the upload service, not the
            // invoices or items nested inside them.
            return new SecSumModel
            {
                sec_nm = "b2b",
                ttl_rec = lstB2BInvoice.Count(),
                ttl_igst = iamt,
                ttl_cgst = camt,
                ttl_sgst = samt,
                ttl_tax = iamt + (2 * camt),
                ttl_val = txval
            };
        }
        /// <summary>
        /// Sums over every item detail of every invoice of every B2B entry; for example, two
        /// details with camt 9 and 4.5 give totalCAMT 13.5.
        /// </summary>
        private void GetTotalTaxesB2B(IEnumerable<B2BInvoice> list,out decimal totalIGST,out decimal totalCAMT, out decimal totalSAMT, out decimal totalVal)
        {
            totalIGST = 0;
            totalCAMT = 0;
            totalSAMT = 0;
            totalVal = 0;            
            foreach (B2BInvoice item in list)
            {
                foreach (Invoice item1 in item?.b2b)
                {
                    foreach (Item item2 in item1?.items)
                    {
                        foreach (ItemDetail item3 in item2.itm_det)
                        {
                            // A null tax amount counts as zero, while txval is added as it stands.
                            totalIGST += item3.iamt ?? 0;
                            totalCAMT += item3.camt ?? 0;
                            totalSAMT += item3.samt ?? 0;
                            totalVal += item3.txval;
                        }
                    }
                }
            }
        }
        private void GetTotalTaxesB2CL(IEnumerable<B2CLInvoice> list, out decimal totalIGST, out decimal totalCAMT, out decimal totalSAMT, out decimal totalVal)
        {
            totalIGST = 0;
            totalCAMT = 0;
            totalSAMT = 0;
            totalVal = 0;
            foreach (B2CLInvoice item in list)
            {
                foreach (InvoiceBase item1 in item?.b2cl)
                {
                    foreach (Item item2 in item1?.items)
                    {
                        foreach (ItemDetail item3 in item2.itm_det)
                        {
                            totalIGST += item3.iamt ?? 0;
                            totalCAMT += item3.camt ?? 0;
                            totalSAMT += item3.samt ?? 0;
                            totalVal += item3.txval;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// B2CS rows are flat, so each row's amounts are added directly with no nested invoices or
        /// items.
        /// </summary>
        private void GetTotalTaxesB2CS(IEnumerable<B2CSInvoice> list, out decimal totalIGST, out decimal totalCAMT, out decimal totalSAMT, out decimal totalVal)
        {
            totalIGST = 0;
            totalCAMT = 0;
            totalSAMT = 0;
            totalVal = 0;
            foreach (B2CSInvoice item in list)
            {
                totalIGST += item.iamt ?? 0;
                totalCAMT += item.camt ?? 0;
                totalSAMT += item.samt ?? 0;
                totalVal += item.txval;
                
            }
        }
    }
}
