/*
 * Finds rows of the second seller's product table in whitespace-normalized invoice text and turns
 * each match into a ProductEntity. ExtractPDF runs this alongside Format1 and keeps the longer
 * non-empty list, with ties going to Format1. Product_Temp is a separate plain record of raw table
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CommonLib;
using EntityLayer;

namespace ExtractPDFTextLib;

// ==================== TABLE 2 PARSER (Seller2 style) ====================
public class Format2
{
    /// <summary>
    /// Returns an empty list when no row matches, which ExtractPDF reports as an unrecognized table
    /// format.
    /// </summary>
    public List<ProductEntity> TryParseFormat2Products(string text)
    {
        List<ProductEntity> products = new();

        // Regex for columns: No → Qty → Pack → Product → Batch → Exp → HSN → MRP → Rate → Dis → GST
        const string pattern = @"(\d+)\s+(\d+)\s+([A-Z0-9\s\*\-\(\)]+?)\s+(.+?)\s+([A-Z0-9\-]+)\s+([0-9/]+)\s+([0-9.]+)\s+([0-9.]+)\s+([0-9.]+)\s+([0-9.]+)\s+([0-9.]+)";

        // The lazy pack and name groups stop at the first batch, expiry and five numeric columns
        // that fit. Singleline also lets the name match line breaks.
        foreach (Match m in Regex.Matches(text, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            if (m.Groups.Count < 12)
                continue;
            // The slab is the one whose description holds the same rate: "12.00" finds Tax12, "5"
            // finds Tax5 and "0" finds Tax0, the first slab described as 0.
            decimal gstRate = decimal.Parse(m.Groups[11].Value);
            // First throws when no slab description equals the rate (for example "18.5"), aborting
            // the whole parse.
            GSTTaxSlabEnum gstTaxSlab = Enum.GetValues<GSTTaxSlabEnum>().First(slab => decimal.Parse(CommonFunc.GetEnumDescription(slab)) == gstRate);
            // Group 1, the serial number, is matched but not stored, and the Rate column becomes
            // CostPrice.
            products.Add(new ProductEntity
            {
                Quantity = int.Parse(m.Groups[2].Value),
                Pack = m.Groups[3].Value.Trim(),
                Name = m.Groups[4].Value.Trim(),
                BatchNumber = m.Groups[5].Value.Trim(),
                ExpiryDate = CommonFunc.ConvertMMYYYYtoDate(m.Groups[6].Value.Trim()),
                HSNCode = m.Groups[7].Value.Trim(),
                MRP = decimal.Parse(m.Groups[8].Value),
                CostPrice = decimal.Parse(m.Groups[9].Value),
                Discount = decimal.Parse(m.Groups[10].Value),
                GSTTaxSlab = gstTaxSlab
            });
        }

        return products;
    }
}

/// <summary>
/// Holds the raw table columns, including Mfr, IGST and Amount, which neither parser fills.
/// </summary>
public class Product_Temp
{
    public int SNo { get; set; }
    public string Mfr { get; set; } = string.Empty;
    public string Pack { get; set; } = string.Empty;
    public string ProductName { get; set; } = string.Empty;
    public string Batch { get; set; } = string.Empty;
    public string Exp { get; set; } = string.Empty;
    public string HSN { get; set; } = string.Empty;
    public int Qty { get; set; }
    public decimal MRP { get; set; }
    public decimal Rate { get; set; }
    public decimal Dis { get; set; }
    public decimal IGST { get; set; }
    public decimal Amount { get; set; }
}
