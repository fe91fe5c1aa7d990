using System;
using System.Collections.Generic;
using EntityLayer;

namespace ExtractPDFTextLib;

/// <summary>
/// A purchase invoice read out of a PDF: the seller's header and one product per table row.
/// Fields the text does not hold stay empty.
/// </summary>
public class Invoice
{
    public string SellerName { get; set; }
    public string Address { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
    public string InvoiceNumber { get; set; }
    public DateTime InvoiceDate { get; set; }
    public List<ProductEntity> Products { get; set; } = new();
}
