/*
 * GSTR-1 save payload where fp and gstin identify the return, gt and cur_gt are decimals, and each
 * other property is one section. Only the b2b, b2cl, b2cs and nil sections and their amended forms
 * are typed. The rest are untyped Array, so any element type fits. No attribute skips nulls, so
 * Newtonsoft.Json defaults write an unset section as null.
 */
using System;
using System.Collections.Generic;

namespace GSTRAPI
{
    public class SaveGSTR1
    {
        public string fp { get; set; }
        public string gstin { get; set; }
        public decimal gt { get; set; }
        public decimal cur_gt { get; set; }
        public List<B2BInvoice> b2b { get; set; }
        public List<B2BAInvoice> b2bA { get; set; }
        public IEnumerable<B2CLInvoice> b2cl { get; set; }
        public List<B2CLAInvoice> b2cla { get; set; }
        public List<B2CSInvoice> b2cs { get; set; }
        public List<InvoiceB2CSAmmended> b2csa { get; set; }
        public List<GSTRAPI.Nill.NilSupply> nil { get; set; }
        public Array exp { get; set; }
        public Array expa { get; set; }
        public Array at { get; set; }
        public Array ata { get; set; }
        public Array txpd { get; set; }
        public Array txpda { get; set; }
        public Array hsn { get; set; }
        public Array cdnr { get; set; }
        public Array cdnra { get; set; }
        public Array cdnur { get; set; }
        public Array cdnura { get; set; }
        /// <summary>
        /// The key here is doc_Issue, but SaveGSTR1OfflineJson uses doc_issue.
        /// </summary>
        public Array doc_Issue { get; set; }
        public Array supeco { get; set; }
        public Array supecoa { get; set; }
        public Array ecom { get; set; }
        public Array ecoma { get; set; }


    }


}
