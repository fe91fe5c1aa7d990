/*
 * Text values for one entry of InvoiceModel.HSNCodes: an HSN code, its taxable value, and SGST,
 * CGST, IGST and slab figures.
 */
using CommonLib;
using EntityLayer;

namespace Aldavel.Model
{
    public class HSNCode
    {
        public string HSN { get; set; }
        public string TaxableValue { get; set; }

        public string SGSTRate { get; set; }
        public string SGSTHSNWise { get; set; }

        public string CGSTRate { get; set; }
        public string CGSTHSNWise { get; set; }

        public string GSTTaxSlab { get; set; }
        public string IGSTHSNWise { get; set; }
        public string GST { get; set; }
    }
}
