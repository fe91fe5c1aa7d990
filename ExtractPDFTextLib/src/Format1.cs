using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CommonLib;
using EntityLayer;

namespace ExtractPDFTextLib;

// ==================== TABLE 1 PARSER (Seller1 style) ====================
public class Format1
{
    /// <summary>
    /// Each match becomes one row; text that fits no row is skipped, so an unrecognised table
    /// yields an empty list rather than an error.
    /// </summary>
    public List<ProductEntity> TryParseFormat1Products(string text)
    {
        List<ProductEntity> products = new();

        // Regex tuned for the first seller's table layout
        const string pattern = @"(\d+)\s+(\d+)\s+([A-Z]+)\s+([A-Z0-9\*\sML]+?)\s+(.+?)\s+([A-Z0-9-]+)\s+([0-9/]+)\s+([0-9.]+)\s+([0-9.]+)\s+([0-9.]+)\s+([0-9.]+)\s+([0-9.]+)\s+([0-9.]+)";

        foreach (Match m in Regex.Matches(text, pattern, RegexOptions.IgnoreCase))
        {
            // A successful match of this pattern always has 14 groups, so this check never skips.
            if (m.Groups.Count < 14)
                continue;
            // The slab is the one whose description holds the same rate: "12.00" finds Tax12, "5"
            // finds Tax5 and "0" finds Tax0, the first slab described as 0.
            decimal gstRate = decimal.Parse(m.Groups[12].Value);
            GSTTaxSlabEnum gstTaxSlab = Enum.GetValues<GSTTaxSlabEnum>().First(slab => decimal.Parse(CommonFunc.GetEnumDescription(slab)) == gstRate);
            products.Add(new ProductEntity
            {
                Quantity = int.Parse(m.Groups[2].Value),
                Pack = m.Groups[4].Value.Trim(),
                Name = m.Groups[5].Value.Trim(),
                BatchNumber = m.Groups[6].Value.Trim(),
                ExpiryDate = CommonFunc.ConvertMMYYYYtoDate(m.Groups[7].Value.Trim()),
                HSNCode = m.Groups[8].Value.Trim(),
                MRP = decimal.Parse(m.Groups[9].Value),
                CostPrice = decimal.Parse(m.Groups[10].Value),
                Discount = decimal.Parse(m.Groups[11].Value),
                GSTTaxSlab = gstTaxSlab
            });
        }

        return products;
    }
}
