/*
 * Reads a GST return workbook into one GstrData object by pulling four sheets in turn, each as a
 * DataTable, and mapping each row onto a typed record by column header text. Read calls the fill
 * methods in a fixed order, and each appends to its own list, so the result object is the only
 * state they share. Every fill method reads cells through a per-row local lookup that gives null
 * for a missing column and trimmed text otherwise, then converts numbers with GetDecimal and dates
 * with ParseDate. A bad row is logged and skipped, while a failure while loading a sheet discards
 * everything read so far.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Aldavel.ViewModel.Tables.Edit.GSTRReader
{
    /// <summary>
    /// Holds the rows of all four sheets. The lists start empty so the fill methods can append
    /// without null checks, and a sheet with no usable rows leaves its list empty rather than null.
    /// </summary>
    public class GstrData
    {
        public List<B2B> B2BList { get; set; } = new List<B2B>();
        public List<HSNB2B> HSNB2BList { get; set; } = new List<HSNB2B>();
        public List<HSNB2C> HSNB2CList { get; set; } = new List<HSNB2C>();
        public List<CreditNote> CreditNoteList { get; set; } = new List<CreditNote>();
    }
    /// <summary>
    /// One row of the B-B sheet. Decimal members hold 0 when the cell is missing or not a number,
    /// and InvoiceDate is null when the date text does not parse.
    /// </summary>
    public class B2B
    {
        public string GSTIN { get; set; }
        public string ReceiverName { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public decimal InvoiceValue { get; set; }
        public string PlaceOfSupply { get; set; }
        public string ReverseCharge { get; set; }
        public string InvoiceType { get; set; }
        public decimal Rate { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CessAmount { get; set; }
    }
    /// <summary>
    /// One row of the HSNBB sheet; only rows with a non-blank Action cell become instances.
    /// </summary>
    public class HSNB2B
    {
        public string HSN { get; set; }
        public string Description { get; set; }
        public string UQC { get; set; }
        public decimal TotalQuantity { get; set; }
        public decimal TotalValue { get; set; }
        public decimal Rate { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal IntegratedTaxAmount {get;set;}
         public decimal CentralTaxAmount {get;set;}
         public decimal StateTaxAmount {get;set;}
        public decimal CessAmount { get; set; }
    }
    /// <summary>
    /// One row of the HSNBC sheet, filled the same way as HSNB2B.
    /// </summary>
    public class HSNB2C
    {
        public string HSN { get; set; }
        public string Description { get; set; }
        public string UQC { get; set; }
        public decimal TotalQuantity { get; set; }
        public decimal TotalValue { get; set; }
        public decimal Rate { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal IntegratedTaxAmount {get;set;}
         public decimal CentralTaxAmount {get;set;}
         public decimal StateTaxAmount {get;set;}
        public decimal CessAmount { get; set; }
    }
    /// <summary>
    /// One row of the CN sheet; NoteDate is null for unparseable text and decimal members default
    /// to 0.
    /// </summary>
    public class CreditNote
    {
        public string GSTIN { get; set; }
        public string ReceiverName { get; set; }
        public string NoteNumber { get; set; }
        public DateTime? NoteDate { get; set; }
        public string NoteType { get; set; }
        public string PlaceOfSupply { get; set; }
        public string ReverseCharge { get; set; }
        public string NoteSupplyType { get; set; }
        public decimal NoteValue { get; set; }
        public decimal ApplicableTaxPercent { get; set; }
        public decimal Rate { get; set; }
        public decimal TaxableValue { get; set; }
        public decimal CessAmount { get; set; }
    }
    public class GstrExcelReader
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns null instead of a partial result when any sheet fails to load or a fill method
        /// throws outside its per-row handler. Only the exception message is logged, so the stack
        /// trace is not kept.
        /// </summary>
        public GstrData Read(string filePath)
        {
            try
            {             
                GstrData data = new GstrData();
                // The B-B sheet is requested with rowsToSkip 3 and the other sheets with 0. Each
                // returned table is consumed at once, and the variable is reused for the next
                // sheet.
                var reader = ExcelReader.ReadExcel.ReadExcelFiles(filePath, "B-B", rowsToSkip: 3);
                FillB2BData(data, reader);
                reader = ExcelReader.ReadExcel.ReadExcelFiles(filePath, "HSNBB", rowsToSkip: 0);
                FillHSNB2BData(data, reader);
                reader = ExcelReader.ReadExcel.ReadExcelFiles(filePath, "HSNBC", rowsToSkip: 0);
                FillHSNB2CData(data, reader);
                reader = ExcelReader.ReadExcel.ReadExcelFiles(filePath, "CN", rowsToSkip: 0);
                FillCreditNoteData(data, reader);
                return data;
         }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Turns every row of the B-B table into a B2B record with no Action filter, so a blank row
        /// still yields a record with empty text and zero amounts.
        /// </summary>
        private void FillB2BData(GstrData result, DataTable reader)
        {
            foreach (DataRow t in reader.Rows)
            {
                // Defined inside the loop so it closes over the current row t. A DBNull cell is
                // not null, so it comes back as an empty string; only an absent column yields
                // null.
                string? GetVal(string col)
                {
                    if (reader.Columns.Contains(col) && t[col] != null)
                        return t[col].ToString().Trim();
                    return null;
                }
                // Any exception while building one record is logged and the loop moves on, so one
                // bad row does not stop the rest of the sheet.
                try
                {
                    var res = GetVal("Name");
                    result.B2BList.Add(new B2B
                    {
                        GSTIN = GetVal("GSTIN/UIN of Recipient"),
                        ReceiverName = GetVal("Receiver Name"),
                        InvoiceNumber = GetVal("Invoice Number"),
                        InvoiceDate = ParseDate(GetVal("Invoice date")),
                        InvoiceValue = GetDecimal(GetVal("Invoice Value")),
                        PlaceOfSupply = GetVal("Place of Supply"),
                        InvoiceType = GetVal("Invoice Type"),
                        Rate = GetDecimal(GetVal("Rate")),
                        TaxableValue = GetDecimal(GetVal("Taxable Value")),
                    });
                }
                catch (Exception ex)
                {
                    log?.Error($"Error processing row: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Uses the same mapping for the HSNBB sheet, but keeps only rows whose Action cell still
        /// has text after trimming.
        /// </summary>
        private void FillHSNB2BData(GstrData result, DataTable reader)
        {
            foreach (DataRow t in reader.Rows)
            {
                string? GetVal(string col)
                {
                    if (reader.Columns.Contains(col) && t[col] != null)
                        return t[col].ToString().Trim();
                    return null;
                }
                try
                {

                    // A missing Action column gives null, which becomes empty here; then every row
                    // is skipped and the list stays empty.
                    var action = GetVal("Action") ?? string.Empty;

                    // Upper-casing does not change emptiness, so this only tests for empty text. A
                    // cell holding only spaces was trimmed to empty and is skipped too.
                    if (string.IsNullOrEmpty(action.ToUpperInvariant()))
                    {
                        continue;
                    }

                    var res = GetVal("Name");

                    result.HSNB2BList.Add(new HSNB2B
                    {
                        HSN = GetVal("HSN"),
                        UQC = GetVal("UQC"),
                        TotalQuantity = GetDecimal(GetVal("Total Quantity")),
                        TotalValue = GetDecimal(GetVal("Total Value")),
                        Rate = GetDecimal(GetVal("Rate")),
                        TaxableValue = GetDecimal(GetVal("Taxable Value")),
                        IntegratedTaxAmount = GetDecimal(GetVal("Integrated Tax Amount")),
                        CentralTaxAmount = GetDecimal(GetVal("Central Tax Amount")),
                        StateTaxAmount = GetDecimal(GetVal("State/UT Tax Amount"))
                    });
                }
                catch (Exception ex)
                {
                    log?.Error($"Error processing row: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Mirrors FillHSNB2BData for the HSNBC sheet, appending to HSNB2CList with the same Action
        /// filter and column names.
        /// </summary>
        private void FillHSNB2CData(GstrData result, DataTable reader)
        {
            foreach (DataRow t in reader.Rows)
            {
                string? GetVal(string col)
                {
                    if (reader.Columns.Contains(col) && t[col] != null)
                        return t[col].ToString().Trim();
                    return null;
                }
                try
                {

                    var action = GetVal("Action") ?? string.Empty;

                    if (string.IsNullOrEmpty(action.ToUpperInvariant()))
                    {
                        continue;
                    }

                    var res = GetVal("Name");

                    result.HSNB2CList.Add(new HSNB2C
                    {
                        HSN = GetVal("HSN"),
                        UQC = GetVal("UQC"),
                        TotalQuantity = GetDecimal(GetVal("Total Quantity")),
                        TotalValue = GetDecimal(GetVal("Total Value")),
                        Rate = GetDecimal(GetVal("Rate")),
                        TaxableValue = GetDecimal(GetVal("Taxable Value")),
                        IntegratedTaxAmount = GetDecimal(GetVal("Integrated Tax Amount")),
                        CentralTaxAmount = GetDecimal(GetVal("Central Tax Amount")),
                        StateTaxAmount = GetDecimal(GetVal("State/UT Tax Amount"))
                    });
                }
                catch (Exception ex)
                {
                    log?.Error($"Error processing row: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Maps CN sheet rows to CreditNote records, keeping only rows with non-blank Action text,
        /// as the HSN fill methods do.
        /// </summary>
        private void FillCreditNoteData(GstrData result, DataTable reader)
        {
            foreach (DataRow t in reader.Rows)
            {
                string? GetVal(string col)
                {
                    if (reader.Columns.Contains(col) && t[col] != null)
                        return t[col].ToString().Trim();
                    return null;
                }
                try
                {
                    var action = GetVal("Action") ?? string.Empty;

                    if (string.IsNullOrEmpty(action.ToUpperInvariant()))
                    {
                        continue;
                    }

                    var res = GetVal("Name");
                    result.CreditNoteList.Add(new CreditNote
                    {
                        GSTIN = GetVal("GSTIN/UIN of Recipient"),
                        ReceiverName = GetVal("Receiver Name"),
                        NoteNumber = GetVal("Note Number"),
                        NoteDate = ParseDate(GetVal("Note date")),
                        NoteType = GetVal("Note Type"),
                        PlaceOfSupply = GetVal("Place Of Supply"),
                        ReverseCharge = GetVal("Reverse Charge"),
                        NoteSupplyType = GetVal("Note Supply Type"),
                        NoteValue = GetDecimal(GetVal("Note Value")),
                        Rate = GetDecimal(GetVal("Rate")),
                        TaxableValue = GetDecimal(GetVal("Taxable Value")),
                    });
                }
                catch (Exception ex)
                {
                    log?.Error($"Error processing row: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Returns 0 for null input and for any text that decimal.TryParse rejects under the
        /// current culture, because the out value is left at default on failure. For example,
        /// "12.50" gives 12.50 under a culture with a dot separator, while "" or "n/a" gives 0.
        /// </summary>
        private static decimal GetDecimal(object value)
        {
            if (value == null) return 0;
            decimal.TryParse(value.ToString(), out var d);
            return d;
        }

        /// <summary>
        /// Parses with the invariant culture, so numeric dates are read month first whatever the
        /// machine's regional settings. Null, empty or unparseable text gives null rather than an
        /// exception.
        /// </summary>
        private static DateTime? ParseDate(string value)
        {
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                return d;
            return null;
        }
    }
}
