/*
 * Describes a sale request: a head with party, totals and tax amounts, a list of body lines each
 * paired with product codes, and an AutoSync flag.
 */
using CommonLib;
using UnitOfWorkDemo.Core.Models.Transaction;
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Sale
{
    public class SaleRequestPost
    {
        public SaleHeadPost SaleHeadPost { get; set; }
        public List<TransactionBodyListPost> Body { get; set; }
        public bool AutoSync { get; set; }
    }
    /// <summary>
    /// Sale-level totals and tax split; GST, IGST, CGST and SGST are separate amounts and nothing
    /// in this type ties them together.
    /// </summary>
    public class SaleHeadPost
    {
        public string PartnerId { get; set; }
        public string PartyName { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal? RoundOff { get; set; }
        public decimal GST { get; set; }
        public decimal IGST { get; set; }
        public decimal CGST { get; set; }
        public decimal SGST { get; set; }
        public string ReceiptNumber { get; set; }
        public string CompanyId { get; set; }
        //Use for Sale Bill Purpose
        public string GSTNumber { get; set; }
        //Use for Sale Bill Purpose
        public string PhoneNumber { get; set; }
        public string StateCode { get; set; }
    }
}
