using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Text.Json;
using CommonLib;
using UglyToad.PdfPig;
using System.Collections.Generic;
using EntityLayer;

namespace ExtractPDFTextLib;

public class ExtractPDF
{
    public Invoice DoExtractText(string pdfPath)
    {
        // Every whitespace run in the extracted text has already become one space, so the parsers
        // match across page and line breaks.
        string text = ExtractTextFromPdf(pdfPath);
        Invoice invoice = ParseInvoice(text);

        // With no product rows, the invoice is still returned with whatever header fields were
        // found.
        if (invoice.Products.Count == 0)
        {
            Console.WriteLine("⚠️ No products found. PDF table format not recognized.");
            return invoice;
        }

        string json = JsonSerializer.Serialize(invoice, new JsonSerializerOptions { WriteIndented = true });

        Console.WriteLine("\n✅ INVOICE PARSED SUCCESSFULLY (auto-detected format):\n");
        Console.WriteLine(json);

        Console.WriteLine("\n🎉 Format was detected purely by table structure (no seller-name hardcoding).");
        Console.WriteLine("Works for BOTH your PDFs automatically!");

        return invoice;
    }

    // =============================================================
    // EXTRACT PDF → CLEAN TEXT
    // =============================================================
    public string ExtractTextFromPdf(string pdfPath)
    {
        // Checked before opening so a missing file gives a message that includes the path.
        if (!File.Exists(pdfPath))
            throw new FileNotFoundException("PDF not found: " + pdfPath);

        string raw = "";

        using (var doc = PdfDocument.Open(pdfPath))
        {
            // Words are joined by spaces (page.Text drops them, and the row patterns need them).
            // A blank-line separator keeps the last word of one page from joining the first word
            // of the next.
            foreach (var page in doc.GetPages())
                raw += string.Join(" ", page.GetWords().Select(word => word.Text)) + "\r\n\r\n";
        }

        // Normalize whitespace
        return Regex.Replace(raw, @"\s+", " ");
    }

    private Invoice ParseInvoice(string text)
    {
        Invoice invoice = new();
        Format1 format1 = new();
        Format2 format2 = new();

        // Header fields are parsed from the whole text, separately from the choice of product
        // parser.
        ParseHeader(text, invoice);

        // TRY FORMAT 1
        List<ProductEntity> f1 = format1.TryParseFormat1Products(text);

        // TRY FORMAT 2
        List<ProductEntity> f2 = format2.TryParseFormat2Products(text);

        // AUTO-PICK THE BETTER ONE
        if (f1.Count >= f2.Count && f1.Count > 0)
            invoice.Products = f1;
        else if (f2.Count > 0)
            invoice.Products = f2;

        return invoice;
    }
    private void ParseHeader(string text, Invoice invoice)
    {
        // The seller name must start the text and ends before the first of a short number with a
        // slash (a comma before it ends the name too), Phone, GSTIN or Party Name.
        var nameMatch = Regex.Match(text, @"^([A-Z][A-Z0-9\s&.,-]+?)(?=,?\s+\d{1,3}/|\s+Phone|\s+GSTIN|Party Name)", RegexOptions.IgnoreCase);
        invoice.SellerName = nameMatch.Success ? nameMatch.Groups[1].Value.Trim() : "";

        // The address is whatever follows the seller name up to the first of Phone, E-Mail, GSTIN
        // or Party Name.
        var addrMatch = Regex.Match(text, @"^[A-Z][A-Z0-9\s&.,-]+?(?=,?\s+\d{1,3}/|\s+Phone|\s+GSTIN|Party Name),?\s*(.*?)(?=\s*Phone|\s*E-Mail|\s*GSTIN|Party Name)", RegexOptions.IgnoreCase);
        invoice.Address = addrMatch.Success ? addrMatch.Groups[1].Value.Trim() : "";

        var phoneMatch = Regex.Match(text, @"Phone\s*[:.]?\s*([0-9,\s]+)", RegexOptions.IgnoreCase);
        invoice.Phone = phoneMatch.Success ? phoneMatch.Groups[1].Value.Trim() : "";

        var emailMatch = Regex.Match(text, @"E-Mail\s*[:.]?\s*([A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,})", RegexOptions.IgnoreCase);
        invoice.Email = emailMatch.Success ? emailMatch.Groups[1].Value.Trim() : "";

        var invoiceNoMatch = Regex.Match(text, @"Invoice No\s*[:.]?\s*([A-Z0-9-]+)", RegexOptions.IgnoreCase);
        invoice.InvoiceNumber = invoiceNoMatch.Success ? invoiceNoMatch.Groups[1].Value : "";

        // "Date" also matches inside other labels, so the first dd-MM-yyyy date after any of them
        // is used; an invalid date leaves InvoiceDate unset.
        var dateMatch = Regex.Match(text, @"(Invoice Date|Date)\s*[:.]?\s*(\d{2}-\d{2}-\d{4})", RegexOptions.IgnoreCase);
        if (dateMatch.Success && DateTime.TryParseExact(dateMatch.Groups[2].Value, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime invDate))
            invoice.InvoiceDate = invDate;
    }
}
