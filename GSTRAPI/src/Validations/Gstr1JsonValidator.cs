/*
 * Checks a GST return JSON and collects readable error messages instead of stopping at the first
 * problem. ValidateGstr1Json parses the text once with System.Text.Json and passes the root
 * element to a chain of private checks, all of which append to one shared list. It then hands the
 * raw string to ValidateInvoiceTotals and ValidateTotal, which parse it again with
 * Newtonsoft.Json. Text that cannot be parsed yields a single message, and no other check runs.
 * Exceptions raised later in the chain are logged and rethrown, so a caller gets either a list or
 * an exception.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GSTRAPI.Validations
{

    /// <summary>
    /// Holds no instance state besides the static logger; every check receives the list to append
    /// to and the element it inspects as arguments.
    /// </summary>
    public class Gstr1JsonValidator : IGstr1JsonValidator
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Returns an empty list when every check passes. The order of calls fixes the order of
        /// messages, from missing top-level fields first to invoice total mismatches last.
        /// </summary>
        public List<string> ValidateGstr1Json(string json)
        {
            try
            {
                var errors = new List<string>();
                JsonDocument doc;

                try
                {
                    // A parse failure returns at once with one message, because every later check
                    // needs a root element.
                    doc = JsonDocument.Parse(json);
                }
                catch (Exception ex)
                {
                    errors.Add("Invalid JSON: " + ex.Message);
                    return errors;
                }

                var root = doc.RootElement;

                RequiredField(errors, root);

                GSTINFormat(errors, root);

                B2BValidation(errors, root);

                B2CSValidation(errors, root);

                ValidateHSN(errors, root);


                // The totals checks take the original string rather than root and parse it again
                // with Newtonsoft.Json.
                var result = ValidateInvoiceTotals(json);
                errors.AddRange(result);

                result = ValidateTotal(json);
                errors.AddRange(result);



                return errors;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, and the bare throw rethrows the same exception
                // with its original stack for the caller.
                log.Error(ex.StackTrace);
                throw;
            }


        }

        /// <summary>
        /// Runs the per-entry checks, including decimal precision, on each element of b2cs. A
        /// missing or non-array b2cs adds no message.
        /// </summary>
        private static void B2CSValidation(List<string> errors, JsonElement root)
        {
            // ------------------- B2CS Validation -------------------
            if (root.TryGetProperty("b2cs", out var b2cs) && b2cs.ValueKind == JsonValueKind.Array)
            {
                foreach (var cs in b2cs.EnumerateArray())
                {
                    ValidateSupplyType(cs, errors);

                    ValidateDecimals(cs, errors);
                }
            }
        }

        /// <summary>
        /// Walks b2b groups, then each group's inv array, then each invoice's itms. It checks that
        /// item num values count up from 1 within an invoice and passes each itm_det, together with
        /// its parent invoice, to ValidateItemDetails.
        /// </summary>
        private void B2BValidation(List<string> errors, JsonElement root)
        {
            // ------------------- B2B Validation -------------------
       
            if (root.TryGetProperty("b2b", out var b2bArray) && b2bArray.ValueKind == JsonValueKind.Array)
            


            {
                foreach (var invoiceGroup in b2bArray.EnumerateArray())
                {
                    JsonElement invsArray, val;
                    // A group without ctin is reported, but its invoices are still checked.
                    if (!invoiceGroup.TryGetProperty("ctin", out val))
                    {
                        errors.Add("Missing CTIN in B2B section.");
                    }

                    if (invoiceGroup.TryGetProperty("inv", out invsArray) && invsArray.ValueKind == JsonValueKind.Array)
                    {
                        // invCount is the 1-based position within the current group and restarts
                        // for each group, so messages name a position rather than inum.
                        int invCount = 0;
                        foreach (var inv in invsArray.EnumerateArray())
                        {
                            invCount++;

                            if (!inv.TryGetProperty("itms", out var itms))
                            {
                                errors.Add($"Invoice #{invCount} missing 'itms'.");
                                continue;
                            }

                            // The expected number advances for every item that has num, even a
                            // wrong one. With nums 1, 3, 4, both 3 (expected 2) and 4 (expected 3)
                            // are reported.
                            int expectedItemNum = 1;

                            foreach (var itm in itms.EnumerateArray())
                            {
                                // Validate item numbering
                                if (itm.TryGetProperty("num", out var numProp))
                                {
                                    // GetInt32 throws on a non-integer or out-of-range num, and
                                    // that exception reaches the catch in ValidateGstr1Json, which
                                    // logs and rethrows it.
                                    int actualNum = numProp.GetInt32();
                                    if (actualNum != expectedItemNum)
                                    {
                                        errors.Add($"Item numbering not sequential in invoice #{invCount}. Expected {expectedItemNum}, found {actualNum}.");
                                    }
                                    expectedItemNum++;

                                    // Items without num skip the detail checks, and an item that
                                    // has num but no itm_det adds no message.
                                    if (itm.TryGetProperty("itm_det", out var itmDet))
                                    {
                                        ValidateItemDetails(itmDet, errors, inv);
                                    }
                                }
                                else
                                {
                                    errors.Add($"Item missing 'num' in invoice #{invCount}.");
                                }


                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The pattern needs exactly 15 characters: 2 digits, 5 uppercase letters, 4 digits, 1
        /// letter, 1 character from 1-9 or A-Z, a literal Z, then 1 digit or letter. The match is
        /// case-sensitive, so lowercase letters fail.
        /// </summary>
        private static void GSTINFormat(List<string> errors, JsonElement root)
        {

            // GSTIN Format
            if (root.TryGetProperty("gstin", out var gstinProp))
            {
                // A JSON null becomes an empty string and fails the pattern; a number or other
                // non-string value makes GetString throw.
                string gstin = gstinProp.GetString() ?? "";
                if (!Regex.IsMatch(gstin, @"^[0-9]{2}[A-Z]{5}[0-9]{4}[A-Z][1-9A-Z]Z[0-9A-Z]$"))
                    errors.Add("Invalid GSTIN format.");
            }
        }

        /// <summary>
        /// Only presence is checked, so a field holding null or an empty string passes here.
        /// </summary>
        private static void RequiredField(List<string> errors, JsonElement root)
        {
            // ------------------- Required Top-Level Fields -------------------
            string[] requiredTop = { "gstin", "fp", "gt", "cur_gt" };
            foreach (var field in requiredTop)
            {
                if (!root.TryGetProperty(field, out _))
                    errors.Add($"Missing required field: {field}");
            }
        }

        /// <summary>
        /// A missing or non-object hsn adds no message. When hsn is an object, hsn_b2b and hsn_b2c
        /// are checked independently.
        /// </summary>
        private static void ValidateHSN(List<string> errors, JsonElement root)
        {
            // ------------------- HSN Summary -------------------
            if (root.TryGetProperty("hsn", out var hsn) && hsn.ValueKind == JsonValueKind.Object)
            {
                ValidateHSNFor("hsn_b2b", errors, hsn);
                ValidateHSNFor("hsn_b2c", errors, hsn);
            }
        }

        /// <summary>
        /// For one HSN list, each row is checked for numbering, code length, UQC, quantity and
        /// decimal precision. The numbering counter advances only for rows that have num, as with
        /// invoice items.
        /// </summary>
        private static void ValidateHSNFor(string propertyName, List<string> errors, JsonElement hsn)
        {
            if (hsn.TryGetProperty(propertyName, out var hsnData) && hsnData.ValueKind == JsonValueKind.Array)
            {
                int expectedHsnNum = 1;

                foreach (var item in hsnData.EnumerateArray())
                {
                    if (item.TryGetProperty("num", out var numProp))
                    {
                        int actualNum = numProp.GetInt32();

                        // Validate serial number in HSN summary
                        if (actualNum != expectedHsnNum)
                        {
                            errors.Add($"HSN item numbering not sequential. Expected {expectedHsnNum}, found {actualNum}.");
                        }
                        expectedHsnNum++;
                    }

                    if (item.TryGetProperty("hsn_sc", out var code))
                    {
                        string cd = code.GetString() ?? "";
                        // Only the length is checked, not whether the characters are digits. 8
                        // characters pass, 5 or 7 fail, and a null code (length 0) fails.
                        if (cd.Length != 4 && cd.Length != 6 && cd.Length != 8)
                            errors.Add("Invalid HSN code length (" + cd + "). Must be 4, 6, or 8 digits.");
                    }

                    if (item.TryGetProperty("uqc", out var uqc))
                    {
                        string uqcval = uqc.GetString() ?? "";
                        // UQC must be 2 or 3 uppercase letters; lowercase or longer codes are
                        // reported.
                        if (!Regex.IsMatch(uqcval, @"^[A-Z]{2,3}$"))
                            errors.Add("Invalid UQC code: " + uqcval);
                    }

                    if (item.TryGetProperty("qty", out var qty))
                    {
                        // GetDecimal throws for a non-numeric qty, which ends the whole validation
                        // through the catch in ValidateGstr1Json.
                        if (qty.GetDecimal() <= 0)
                            errors.Add("Quantity should be greater than zero in HSN.");
                    }

                    ValidateDecimals(item, errors);
                }
            }
            else
            {
                // Reached whenever this list is absent or not an array. An hsn object holding only
                // hsn_b2b therefore still gets this message once, for hsn_b2c.
                errors.Add("HSN must contain 'data' array.");
            }
        }

        /// <summary>
        /// Reads rt, txval and csamt as required numbers. A missing one makes GetProperty throw
        /// KeyNotFoundException; the catch below turns that into an 'Issue in json' message and
        /// ends the checks for this item only.
        /// </summary>
        private void ValidateItemDetails(JsonElement itm_det, List<string> errors, JsonElement inv)
        {

            try
            {
                // ------------------- Tax Logic -------------------
                decimal igst = 0;

                // Get taxable rate
                var taxRate = itm_det.GetProperty("rt").GetDecimal();


                decimal taxableValue = itm_det.GetProperty("txval").GetDecimal();

                // When a name is absent, TryGetProperty leaves a default element whose ValueKind
                // is Undefined. A missing or null amount therefore counts as 0 below.
                itm_det.TryGetProperty("iamt", out var iamt);
                itm_det.TryGetProperty("camt", out var camt);
                itm_det.TryGetProperty("samt", out var samt);


                decimal csamt = itm_det.GetProperty("csamt").GetDecimal();

                if (iamt.ValueKind != JsonValueKind.Null && iamt.ValueKind != JsonValueKind.Undefined)
                    igst = iamt.GetDecimal();

                if (igst < 0)
                    errors.Add("IGST amount (iamt) cannot be negative.");




                decimal cgst = 0;
                if (camt.ValueKind != JsonValueKind.Null && camt.ValueKind != JsonValueKind.Undefined)
                    cgst = camt.GetDecimal();

                if (cgst < 0)
                    errors.Add("CGST amount (camt) cannot be negative.");

                decimal sgst = 0;
                if (samt.ValueKind != JsonValueKind.Null && samt.ValueKind != JsonValueKind.Undefined)
                    sgst = samt.GetDecimal();

                if (sgst < 0)
                    errors.Add("SGST amount (samt) cannot be negative.");



                // Check if taxes are present when taxable rate > 0
                if (taxRate > 0 && (cgst + sgst + igst + csamt) <= 0)
                {
                    // Example: rt 18 with iamt, camt, samt and csamt all 0 or absent gives a sum
                    // of 0 and this message. An rt of 0 never triggers it.
                    errors.Add($"Tax amount missing for taxable rate {taxRate}.");
                }




                // The supply-type rule runs only when the invoice has pos. sply_ty is read from
                // the invoice, not the item, and any value other than INTER or INTRA (compared
                // case-insensitively) skips the rule.
                if (inv.TryGetProperty("pos", out var pos))
                {
                    string posStateCode = pos.GetString() ?? "";
                    string invType = inv.TryGetProperty("sply_ty", out var type) ? type.GetString() ?? "" : "";

                    string supplierStateCode = inv.GetProperty("pos").GetString() ?? "";

                    // Logic: If type is "INTER", use IGST only
                    bool isInter = invType.Equals("INTER", StringComparison.OrdinalIgnoreCase);
                    bool isIntra = invType.Equals("INTRA", StringComparison.OrdinalIgnoreCase);

                    if (isInter)
                    {
                        // An INTER invoice with a positive rate needs a positive IGST amount.
                        if (igst <= 0 && taxRate > 0)
                            errors.Add("INTER supply must have IGST (iamt).");
                    }
                    else if (isIntra)
                    {
                        // For INTRA, CGST and SGST must both be positive. One missing half is
                        // enough to add the message when the rate is positive.
                        if (cgst <= 0 || sgst <= 0)
                        {
                            if (taxRate > 0)
                                errors.Add("INTRA supply must have CGST and SGST values.");
                        }
                    }
                }


                // Decimal precision is checked only on the direct numeric properties of itm_det.
                ValidateDecimals(itm_det, errors);

            }
            catch (Exception ex)
            {
                // Also catches GetDecimal failures, such as a string rt, so one malformed item
                // adds a message instead of aborting the whole validation.
                errors.Add("Issue in json: " + ex.Message);
            }

        }

        private static void ValidateSupplyType(JsonElement element, List<string> errors)
        {
        }

        /// <summary>
        /// Looks only at the top-level properties of element and does not enter nested objects or
        /// arrays. Example: 12.345 rounds to 12.34 and is reported, while 12.50 and 12.500 equal
        /// their rounded value and pass. EnumerateObject throws if element is not an object.
        /// </summary>
        private static void ValidateDecimals(JsonElement element, List<string> errors)
        {
            foreach (var prop in element.EnumerateObject())
            {
                if (prop.Value.ValueKind == JsonValueKind.Number)
                {
                    decimal val = prop.Value.GetDecimal();
                    if (decimal.Round(val, 2) != val)
                    {
                        errors.Add($"Invalid decimal precision in '{prop.Name}': {val}. Must be two decimals.");
                    }
                }
            }
        }

        /// <summary>
        /// Per invoice, 'val' must lie within 1.00 of the sum of txval, camt, iamt, samt and csamt over
        /// its items. A ctin block without 'inv', or an invoice without 'itms', adds nothing here.
        /// </summary>
        public List<string> ValidateInvoiceTotals(string json)
        {
            // Parses on its own, so the method can also be called directly with raw text.
            // JObject.Parse throws if the root is not an object.
            var jsonObj = Newtonsoft.Json.Linq.JObject.Parse(json);
            List<string> errors = [];

            var b2bToken = jsonObj["b2b"];
            if (b2bToken != null)
            {
                foreach (var ctinBlock in b2bToken)
                {
                    string ctin = ctinBlock["ctin"]?.ToString();

                    // A missing inv or itms is replaced with an empty array, so the loop runs zero
                    // times and adds nothing.
                    foreach (var invoice in ctinBlock["inv"] ?? new Newtonsoft.Json.Linq.JArray())
                    {
                        string invNum = invoice["inum"]?.ToString();
                        // Amounts here are read as double, and an absent val counts as 0.
                        double declaredTotal = invoice["val"]?.ToObject<double>() ?? 0;
                        double calculatedTotal = 0;

                        foreach (var item in invoice["itms"] ?? new Newtonsoft.Json.Linq.JArray())
                        {
                            var det = item["itm_det"];
                            double txval = det["txval"]?.ToObject<double>() ?? 0;
                            double camt = det["camt"]?.ToObject<double>() ?? 0;
                            double samt = det["samt"]?.ToObject<double>() ?? 0;
                            double iamt = det["iamt"]?.ToObject<double>() ?? 0;
                            double csamt = det["csamt"]?.ToObject<double>() ?? 0;

                            // csamt is included, so an invoice with cess is compared with it.
                            calculatedTotal += txval + camt + iamt + samt + csamt;
                        }

                        // Example: txval 1000 and iamt 180 sum to 1180. A declared val of 1180.80
                        // differs by 0.80 and passes, while 1182.50 differs by 2.50 and is
                        // reported.
                        double diff = Math.Abs(declaredTotal - calculatedTotal);
                        if (diff > 1.00)
                        {
                            // The same text goes to the console and to the returned list; a match
                            // is only printed.
                            Console.WriteLine($"❌ Mismatch for Invoice {invNum} (CTIN {ctin}): " +
                                              $"Declared = {declaredTotal}, Calculated = {calculatedTotal:F2}, Diff = {diff:F2}");
                            errors.Add($"❌ Mismatch for Invoice {invNum} (CTIN {ctin}): " +
                                              $"Declared = {declaredTotal}, Calculated = {calculatedTotal:F2}, Diff = {diff:F2}");
                        }
                        else
                        {
                            Console.WriteLine($"✅ Invoice {invNum} (CTIN {ctin}) OK. Diff = {diff:F2}");
                        }
                    }
                }
            }

            return errors;
        }

        /// <summary>
        /// Compares the HSN summary with the outward supply sections on two totals: taxable value
        /// and invoice value. The JSON is parsed again here with Newtonsoft.Json.
        /// </summary>
        private List<string> ValidateTotal(string json)
        {
            List<string> errors = [];

            var jsonObj = Newtonsoft.Json.Linq.JObject.Parse(json);



            // === HSN Summary as temp variables ===
            decimal hsnTxValTotal = 0;
            decimal hsnValTotal = 0;

            var hsnObj = jsonObj["hsn"];
            if (hsnObj != null)
            {


                // The (decimal?) conversion turns a missing or null txval into null, which then
                // becomes 0. A missing hsn_b2b or hsn_b2c contributes 0 to the sum.
                hsnTxValTotal = (hsnObj["hsn_b2b"]?.Sum(x => (decimal?)x["txval"] ?? 0) ?? 0)
          + (hsnObj["hsn_b2c"]?.Sum(x => (decimal?)x["txval"] ?? 0) ?? 0);



                hsnValTotal = (hsnObj["hsn_b2b"]?.Sum(x => (decimal?)x["val"] ?? 0) ?? 0)
        + (hsnObj["hsn_b2c"]?.Sum(x => (decimal?)x["val"] ?? 0) ?? 0);
            }

            // === Outward Supply Summary as temp variables ===
            decimal outTxValTotal = 0;
            decimal outValTotal = 0;

            // 1. B2B
            if (jsonObj["b2b"] is Newtonsoft.Json.Linq.JArray b2bArr)
            {
                foreach (var ctin in b2bArr)
                {
                    // Each B2B invoice adds its val to the value total and the sum of its items'
                    // itm_det txval to the taxable total; a missing inv or itms adds 0.
                    foreach (var inv in ctin["inv"] ?? new Newtonsoft.Json.Linq.JArray())
                    {
                        // INVOICE total
                        outValTotal += (decimal?)inv["val"] ?? 0;

                        // ITEMS total
                        outTxValTotal += inv["itms"]?.Sum(i => (decimal?)i["itm_det"]?["txval"] ?? 0) ?? 0;
                    }
                }
            }

            // 2. B2CS
            decimal b2csTxVal = (jsonObj["b2cs"]?.Sum(x => (decimal?)x["txval"] ?? 0) ?? 0);
            // A b2cs entry without val falls back to its txval, so for that entry both totals grow
            // by the same amount.
            decimal b2csVal = (jsonObj["b2cs"]?.Sum(x => (decimal?)x["val"] ?? (decimal?)x["txval"] ?? 0) ?? 0);

            // 3. B2CL
            decimal b2clTxVal = (jsonObj["b2cl"]?.Sum(x => (decimal?)x["txval"] ?? 0) ?? 0);
            // b2cl uses the same val-to-txval fallback as b2cs.
            decimal b2clVal = (jsonObj["b2cl"]?.Sum(x => (decimal?)x["val"] ?? (decimal?)x["txval"] ?? 0) ?? 0);

            // 4. NIL
            decimal nilAmt = 0;
            // nil amounts are added to both the taxable total and the value total.
            if (jsonObj["nil"]?["inv"] is Newtonsoft.Json.Linq.JArray nilArr)
            {
                foreach (var nil in nilArr)
                {
                    // Example: nil_amt 100, expt_amt 50 and no ngsup_amt add 150 to nilAmt.
                    nilAmt += (decimal?)nil["nil_amt"] ?? 0;
                    nilAmt += (decimal?)nil["expt_amt"] ?? 0;
                    nilAmt += (decimal?)nil["ngsup_amt"] ?? 0;
                }
            }

            // === Final Totals ===
            decimal totalOutwardTxVal = outTxValTotal + b2csTxVal + b2clTxVal + nilAmt;
            decimal totalOutwardVal = outValTotal + b2csVal + b2clVal + nilAmt;

            Console.WriteLine($"HSN txval total: {hsnTxValTotal}");
            Console.WriteLine($"Outward txval total: {totalOutwardTxVal}");
            Console.WriteLine($"HSN val total: {hsnValTotal}");
            Console.WriteLine($"Outward val total: {totalOutwardVal}");

            // === Comparison ===
            bool txvalMatches = Math.Round(hsnTxValTotal, 2) == Math.Round(totalOutwardTxVal, 2);
            // Both sides are rounded to 2 places before comparing. For example, 100.004 and
            // 100.001 both become 100.00 and count as a match.
            bool valMatches = Math.Round(hsnValTotal, 2) == Math.Round(totalOutwardVal, 2);

            if (txvalMatches && valMatches)
            {
                Console.WriteLine("✅ Validation passed: HSN totals match outward supply totals (txval & val).");
            }

            return errors;
        }

    }
}
