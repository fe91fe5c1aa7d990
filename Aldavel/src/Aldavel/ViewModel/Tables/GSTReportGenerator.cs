/*
 * Turns a list of transaction heads into GSTR-1 and GSTR-3B returns and writes each as indented
 * JSON. CreateJson first drops heads where neither the partner nor the head carries a GST or
 * Adhaar number. Each remaining head becomes an InvoiceItem, with party name, GSTIN and state code
 * looked up through IManagePartners. The items are split by GSTIN into the GSTR1 lists and summed
 * into a GSTR3B. Both objects are then written to files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BusinessLayer.Interface;
using Common;
using EntityLayer;
using Newtonsoft.Json;
using CommonLib;

namespace Aldavel.ViewModel.Tables
{
    public class GSTReportGenerator
    {
        /// <summary>
        /// Party lookup service; CreateJson and both helpers call GetParty by PartnerId and take
        /// the first match.
        /// </summary>
        private IManagePartners _managePartners;

        public GSTReportGenerator(IServiceProvider serviceProvider, BusinessLayer.Interface.IManagePartners managePartners)
        {
          
            _managePartners = managePartners;
        }

        public void CreateJson(List<TransactionHeadListEntity> List,CommonLib.TransactionType transactionType, string returnPeriod)
        {
            // Convert transactions
            var invoiceList = new List<InvoiceItem>();
            // && binds tighter than ||, so a head is skipped only when the partner is null or has
            // neither a GST nor an Adhaar number, and the head also has neither. A head kept only
            // for an Adhaar number gets an empty GSTIN and lands in B2CS.
            foreach (var t in List.Where(x => !((x.Partner == null || string.IsNullOrEmpty(x.Partner.GSTNumber) && string.IsNullOrEmpty(x.Partner.AdhaarNumber)) && string.IsNullOrEmpty(x.Head.GSTNumber) && string.IsNullOrEmpty(x.Head.AdhaarNumber))).ToList())
            {
                // The party is looked up by the head's PartnerId; if none is found,
                // supplier is null and the StateCode reads below see no state code.
                PartnerEntity supplier=_managePartners.GetParty(t.Head.PartnerId).FirstOrDefault();
                // A party in the store's state gets the head's CGST and SGST; any other state code
                // puts the head's whole GST into IGST, so each row carries one kind or the other.
                // TotalValue adds the whole GST to TotalPrice: 1000 + 180 gives 1180. The GSTR3B
                // built below sums these rows: OutwardTaxableSupplies covers both lists, and
                // TotalTax is IGST + CGST + SGST over every row.
                invoiceList.Add(new InvoiceItem
                {
                    InvoiceNumber = t.Head.InvoiceNumber,
                    InvoiceDate = t.Head.InvoiceDate.ToString(),
                    CustomerName = GetPartyName(t.Head),
                    GSTIN = GetGSTNumber(t.Head),
                    PlaceOfSupply = t.Head.PlaceOfSupply,
                    TaxableValue = t.Head.TotalPrice,
                    IGST = supplier?.StateCode != CommonInfo.StoreStateCode ? t.Head.GST : 0,
                    CGST = supplier?.StateCode == CommonInfo.StoreStateCode ? t.Head.CGST : 0,
                    SGST = supplier?.StateCode == CommonInfo.StoreStateCode  ? t.Head.SGST : 0,
                    TotalValue = t.Head.TotalPrice + t.Head.GST
                });
            }

            // ---------- GSTR-1 JSON ----------
            var gstr1 = new GSTR1
            {
                Gstin = CommonInfo.GstNumber,
                ReturnPeriod = returnPeriod,
                B2CS = invoiceList.FindAll(x=>string.IsNullOrEmpty(x.GSTIN)),
                B2BS = invoiceList.FindAll(x=>!string.IsNullOrEmpty(x.GSTIN))
            };

            // ---------- GSTR-3B JSON ----------
            var gstr3b = new GSTR3B
            {
                Gstin = gstr1.Gstin,
                ReturnPeriod = gstr1.ReturnPeriod,
                OutwardTaxableSupplies = gstr1.B2CS.Sum(x=>x.TaxableValue) + gstr1.B2BS.Sum(x=>x.TaxableValue),
                IGST = invoiceList.Sum(x => x.IGST),
                CGST = invoiceList.Sum(x => x.CGST),
                SGST = invoiceList.Sum(x => x.SGST),
                TotalTax = invoiceList.Sum(x => x.IGST + x.CGST + x.SGST)
            };

            // ---------- Convert to JSON ----------
            string gstr1Json = JsonConvert.SerializeObject(gstr1, Formatting.Indented);
            string gstr3bJson = JsonConvert.SerializeObject(gstr3b, Formatting.Indented);

            // ---------- Save to file ----------
            File.WriteAllText("gstr1.json", gstr1Json);
            // The paths are relative, so both files go to the process's current directory and
            // replace files from an earlier run.
            File.WriteAllText("gstr3b.json", gstr3bJson);

            Console.WriteLine("✅ GSTR-1 and GSTR-3B JSON files generated successfully!");
         }
             
        /// <summary>
        /// With a PartnerId the partner's GSTIN is used, even if the head has its own. The result
        /// is null when no party matches. Each call repeats the party lookup already made in
        /// CreateJson.
        /// </summary>
        private string GetGSTNumber(TransactionHeadEntity head)
        {
            if (!string.IsNullOrEmpty(head.PartnerId))
            {
                return _managePartners.GetParty(head.PartnerId).FirstOrDefault()?.GSTNumber;
            }
            else
            {
                return head.GSTNumber;
            }
        }

        /// <summary>
        /// Same choice as GetGSTNumber: the partner's name when a PartnerId is set (null if no
        /// match), otherwise the name typed on the head.
        /// </summary>
        private string GetPartyName(TransactionHeadEntity head)
        {
            if (!string.IsNullOrEmpty(head.PartnerId))
            {
                return _managePartners.GetParty(head.PartnerId).FirstOrDefault()?.Name;
            }
            else
            {
                return head.PartyName;
            }
        }
    }
}
