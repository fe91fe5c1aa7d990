/*
 * Fills an invoice template, either HTML or Word XML, from a model object. For each public
 * property it finds, it replaces "[Name]" placeholders with the value, expands product and HSN
 * lists into table rows, and marks optional sections hidden when their values are zero or empty.
 * GenerateInvoice drives the whole run: it reads the template, applies the substitutions property
 * by property to one accumulated string, then parses the result as XML, removes the flagged
 * elements and writes it to the output path. Script blocks are swapped for "[SCRIPT_TAG]" before
 * each XML parse and put back afterwards, so the parser never sees script content. The hide
 * helpers share a convention: a template attribute visibility="[HideName]" becomes either
 * visibility="false" or a display:none style marker, and the final pass removes elements carrying
 * either.
 */
using CommonLib;
using Common;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Aldavel.Model;
using Aldavel.Model.ViewModelBase;
using log4net;

namespace Aldavel.GenerateHtml
{
    /// <summary>
    /// Holds no per-invoice state; each GenerateInvoice call works only on its local template text,
    /// so the only shared member the shown code uses is the static logger.
    /// </summary>
    public class InvoiceGenerator
    {
        private ICommonFuncDI _commonFuncDI;

        public InvoiceGenerator()
        {
            _commonFuncDI = new CommonFuncDI();
        }

        /// <summary>
        /// The properties come from invoiceModel.GetType(), the runtime type rather than T, and the
        /// order is whatever reflection returns. Placeholders used by more than one step, such as
        /// "[BillHeight]", are therefore filled by whichever list property is processed first.
        /// </summary>
        public void GenerateInvoice<T>(string templateFilePath, string invoicePath, T invoiceModel)
        {
            // The whole template is held in one string, and every later step rewrites that string.
            var fileText = File.ReadAllText(templateFilePath);
            foreach (var propInvoiceModel in invoiceModel.GetType().GetProperties())
            {
                try
                {
                    // Echoes each property name and value to the console before processing it.
                    Console.WriteLine("{0}={1}", propInvoiceModel.Name, propInvoiceModel.GetValue(invoiceModel, null));
                    var value = propInvoiceModel.GetValue(invoiceModel, null);

                    // Logos are inlined as base64 text so the template can embed them directly.
                    // When a logo is null nothing is replaced here; the generic step below then
                    // fills "[StoreLogo]" with "", and IsEqualToZero("") is true, so the logo's
                    // section is hidden.
                    if (propInvoiceModel.Name == "StoreLogo" || propInvoiceModel.Name == "StampLogo")
                    {
                        if (value != null)
                        {
                            // A logo value that is not a byte array makes this cast throw, which
                            // goes to the catch below.
                            string strBase64 = Convert.ToBase64String((byte[])value);
                            fileText = fileText.Replace("[" + propInvoiceModel.Name + "]", strBase64);
                        }
                    }
                    // Products take the HTML table path only when the template extension is
                    // exactly ".html" (the comparison is case-sensitive). Any other extension,
                    // such as ".xml", uses the Word markup token filler.
                    if (propInvoiceModel.Name == "Products")
                    {
                        List<Product> products = (List<Product>)value;
                        string extenstion = Path.GetExtension(templateFilePath);
                        if (extenstion == ".html")
                        {
                            // "products" names the header-driven table and "main" is the id of a
                            // template row; AddProducts decides which of the two the template
                            // uses.
                            fileText = AddProducts(fileText, propInvoiceModel, products, "products", "main");
                        }
                        else
                        {
                            fileText = AddProductsInWordML(fileText, propInvoiceModel, products);
                        }
                    }

                    // HSN codes always go through the HTML table builder, whatever the template
                    // extension.
                    if (propInvoiceModel.Name == "HSNCodes")
                    {
                        var hsnCodes = (List<HSNCode>)value;
                        fileText = AddProducts(fileText, propInvoiceModel, hsnCodes, "hsncodes", "mainHSN");
                    }

                    // Example: "Pay in 30 days\r\nNo returns\r\n" is encoded, loses its trailing
                    // line break and becomes an ordered list with two items. Text without any CRLF
                    // pair is put in after a "<br/>". Only CRLF pairs split items; a lone "\n"
                    // does not.
                    if (propInvoiceModel.Name == "TermsAndConditions" && value != null)
                    {
                        var text = WebUtility.HtmlEncode(value.ToString());
                        if (text.Contains("\r\n"))
                        {
                            text = text.TrimEnd('\r', '\n');
                            text = text.Replace("\r\n", "</li><li>");
                            text = $"<ol  style=\"padding-left: 20px;\"><li>{text}</li></ol>";
                            fileText = fileText.Replace("[" + propInvoiceModel.Name + "]", text);
                        }
                        else
                        {
                            fileText = fileText.Replace("[" + propInvoiceModel.Name + "]", "<br/>" + text);
                        }
                    }

                    // From here on value is never null, so the checks below can call ToString
                    // safely, and a null property leaves an empty string in its placeholder.
                    if (value == null) value = "";

                    // For properties already handled above, such as Products or
                    // TermsAndConditions, the placeholder is usually gone already, so this replace
                    // finds nothing.
                    fileText = fileText.Replace("[" + propInvoiceModel.Name + "]", WebUtility.HtmlEncode(value.ToString()));

                    // Only names on the hide list can hide their section. A listed property that
                    // is 0, empty, false or a default date rewrites its visibility="[HideName]"
                    // attribute.
                    if (IsValidNameForHide(propInvoiceModel.Name) && IsEqualToZero(value))
                    {
                        fileText = Hide(fileText, propInvoiceModel.Name);
                    }

                    // The next three checks each turn the "[HideName]" token into "false", so any
                    // element whose visibility attribute held that token is removed in the final
                    // XML pass.
                    if (IsCashMode(propInvoiceModel.Name, value))
                    {
                        fileText = fileText.Replace("[Hide" + propInvoiceModel.Name + "]", "false");
                    }
                    if (IsQuotation(propInvoiceModel.Name, value))
                    {
                        fileText = fileText.Replace("[Hide" + propInvoiceModel.Name + "]", "false");
                    }
                    if (HideGST(propInvoiceModel.Name, value))
                    {
                        fileText = fileText.Replace("[Hide" + propInvoiceModel.Name + "]", "false");
                    }
                }
                catch (Exception ex)
                {
                    // On any failure, the partly filled text is saved to a Temp copy for
                    // inspection and the exception is rethrown, so no invoice file is written.
                    log.Error(ex.Message + " " + ex.StackTrace);
                    WriteFile(templateFilePath, fileText);
                    throw ex;
                }
            }


            // Second phase: drops every element that was flagged for hiding, after all
            // substitutions are done.
            try
            {
                bool isModified = false;
                //Replace script tag with fixed string in text
                var match = ReplaceScriptTagWithFixedString(ref fileText);
                // A script swap also counts as a modification, so the serialize-and-restore branch
                // runs and the real script replaces "[SCRIPT_TAG]" in the output.
                if (match.Success)
                {
                    isModified = true;
                }
                var xdDoc = new XmlDocument();

                // This is set before LoadXml because it only affects loading; it keeps whitespace
                // nodes so the output layout matches the template.
                xdDoc.PreserveWhitespace = true;
                xdDoc.LoadXml(fileText);
                // Matches attributes written as visibility="false" by Hide and by the "[HideName]"
                // to "false" replacements, including those inside generated table cells.
                var xnHideNodes = xdDoc.SelectNodes("//*[@visibility='false']");
                foreach (XmlNode xnHideNode in xnHideNodes)
                {
                    isModified = true;
                    xnHideNode.ParentNode.RemoveChild(xnHideNode);
                }
                // Only the exact style string written by HideColumns matches, so any other spacing
                // or order in a style attribute is left alone.
                var xnHideNodesStyle = xdDoc.SelectNodes("//*[@style='visibility:false;display:none;']");
                foreach (XmlNode xnHideNode in xnHideNodesStyle)
                {
                    isModified = true;
                    xnHideNode.ParentNode.RemoveChild(xnHideNode);
                }
                if (isModified)
                {
                    // Writing DocumentElement.OuterXml outputs only the root element, so anything
                    // before it in the template, such as an XML declaration or doctype, is not
                    // kept.
                    fileText = RestoreScriptTag(xdDoc.DocumentElement.OuterXml, match);
                    File.WriteAllText(invoicePath, fileText);
                }
                else
                {
                    File.WriteAllText(invoicePath, fileText);
                }

            }
            catch (Exception ex)
            {
                // If the text is not well-formed XML, the invoice is still written, as it stands,
                // without any flagged elements removed.
                File.WriteAllText(invoicePath, fileText);
            }
        }
        /// <summary>
        /// Writes the text under the Temp folder of CommonInfo.SystemFilePath, using the template's
        /// own file name, so each failure overwrites the previous copy for that template. Its own
        /// errors are only logged, so the caller's rethrow still happens.
        /// </summary>
        private static void WriteFile(string templateFilePath, string text)
        {
            try
            {
                var path = Path.Combine(Path.Combine(CommonInfo.SystemFilePath, "Temp"), Path.GetFileName(templateFilePath));
                File.WriteAllText(path, text);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Only the exact double-quoted form visibility="[HideName]" is rewritten; a template
        /// without it is returned unchanged. BankDetails gets a CSS style that the final XML pass
        /// does not match, so that element stays in the output. Every other name gets
        /// visibility="false", which the final pass removes.
        /// </summary>
        private static string Hide(string text, string name)
        {
            string toFind = "visibility=\"[Hide" + name + "]\"";

            if (text.Contains(toFind))
            {
                string hidden = "hidden=\"true\"";
                string visiblity = "";
                if (name == "BankDetails")
                {
                    //Use following for making place available
                    visiblity = "style=\"visibility: hidden;\"";
                    text = text.Replace(toFind, visiblity);
                }
                else
                {
                    visiblity = "visibility=\"false\"";
                    text = text.Replace(toFind, visiblity + " " + hidden);
                }
            }
            return text;
        }

        /// <summary>
        /// Reads the bytes as text through StreamReader, which detects a byte order mark and
        /// otherwise decodes as UTF-8.
        /// </summary>
        private string ConvertBytesToString(byte[] bytes)
        {
            using (var memoryStream = new MemoryStream(bytes))
            {
                using (var reader = new StreamReader(memoryStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Builds one row per HSN code from the header cells of table name='hsncodes', then closes
        /// with an empty "&lt;tr&gt;&lt;/tr&gt;". The whole block replaces the "[HSNCodes]" style
        /// placeholder named after the property; a null list returns the text unchanged.
        /// </summary>
        private string AddHSNCodes(string text, PropertyInfo propInvoiceModel, List<HSNCode> hSNCodes)
        {
            if (hSNCodes == null) return text;
            var xdDoc = new XmlDocument();
            xdDoc.LoadXml(text);
            var table = new StringBuilder();
            var sbTR = new StringBuilder();
            foreach (var hsnCode in hSNCodes)
            {
                sbTR = new StringBuilder();
                // The header query gives the same cells for every code; it only decides which
                // "[Prop]" slots the row template has.
                var xnlTH = xdDoc.SelectNodes("//table[@name='hsncodes']/thead/tr/th");
                sbTR.Append("<tr style=\"height:20\">");
                CreateTDs(sbTR, xnlTH);
                sbTR.Append("</tr>");
                var row = sbTR.ToString();
                foreach (var hsnCodeProperty in hsnCode.GetType().GetProperties())
                {
                    var itemName = hsnCodeProperty.Name;
                    var itemValue = WebUtility.HtmlEncode(Convert.ToString(hsnCodeProperty.GetValue(hsnCode, null)));
                    // Each code property fills its "[Prop]" slot with the encoded value; slots
                    // with no matching property stay as literal text.
                    row = row.Replace("[" + itemName + "]", itemValue);
                }
                table.AppendLine(row);
            }
            sbTR.Clear();
            sbTR.Append("<tr>");
            sbTR.Append("</tr>");
            table.AppendLine(sbTR.ToString());
            if (text.Contains("[" + propInvoiceModel.Name + "]"))
            {
                text = text.Replace("[" + propInvoiceModel.Name + "]", table.ToString());
            }

            return text;
        }

        /// <summary>
        /// Example: a header cell with value="Name|Packing" produces
        /// "&lt;td&gt;[Name]&lt;/td&gt;&lt;td&gt;[Packing]&lt;/td&gt;". Each cell copies the
        /// header's visibility attribute, if it has one. Header cells without a value attribute add
        /// no column.
        /// </summary>
        private static void CreateTDs(StringBuilder sbTR, XmlNodeList xnlTH)
        {
            foreach (XmlNode xnTH in xnlTH)
            {
                string[] arrValues = null;
                if (xnTH.Attributes["value"] != null)
                {
                    var value = xnTH.Attributes["value"].Value;
                    var visiblityAttrib = xnTH.Attributes["visibility"];
                    if (!value.Contains("|"))
                    {
                        AddTd(sbTR, visiblityAttrib, value);
                    }
                    else
                    {
                        arrValues = value.Split('|');
                        for (int index = 0; index < arrValues.Length; index++)
                        {
                            AddTd(sbTR, visiblityAttrib, arrValues[index]);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// With no visibility attribute on the header, the cell is plain; otherwise the attribute
        /// is copied so the column can be hidden along with its header.
        /// </summary>
        private static void AddTd(StringBuilder sbTR, XmlAttribute visiblityAttrib, string propertyName, XmlAttribute colSpanAttrib = null)
        {
            if (visiblityAttrib == null)
            {
                sbTR.Append("<td>[" + propertyName + "]</td>");
            }
            else
            {
                AddAttrbiute(sbTR, visiblityAttrib, propertyName, colSpanAttrib);
            }
        }

        /// <summary>
        /// Writes the attribute with single quotes, for example visibility='[HideMRP]'. A null
        /// colSpanAttrib concatenates as an empty string, leaving only an extra space in the tag.
        /// </summary>
        private static void AddAttrbiute(StringBuilder sbTR, XmlAttribute visiblityAttrib, string propertyName, XmlAttribute colSpanAttrib)
        {
            string visiblityAtt = visiblityAttrib.Name + "='" + visiblityAttrib.Value + "'";
            sbTR.Append("<td " + visiblityAtt + " " + colSpanAttrib + ">[" + propertyName + "]</td>");
        }

        /// <summary>
        /// True only for BillWithGST whose text is exactly "No", a case-sensitive match; "no" does
        /// not hide the GST section.
        /// </summary>
        private bool HideGST(string name, object value)
        {
            if (name == "BillWithGST")
            {
                if (value.ToString() == "No")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Parsing ignores case, so "quotation" also matches. The parse runs only for the
        /// TransactionType property; an empty or unknown value makes Enum.Parse throw, which
        /// reaches GenerateInvoice's catch.
        /// </summary>
        private bool IsQuotation(string name, object value)
        {
            if (name == "TransactionType")
            {
                if ((TransactionType)Enum.Parse(typeof(TransactionType), value.ToString(), true) == TransactionType.Quotation)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same rule as IsQuotation, applied to InvoiceType and the Cash member.
        /// </summary>
        private bool IsCashMode(string name, object value)
        {
            if (name == "InvoiceType")
            {
                if ((InvoiceType)Enum.Parse(typeof(InvoiceType), value.ToString(), true) == InvoiceType.Cash)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any text that parses as a decimal in the current culture is decided at once: "0.00"
        /// gives true and "12.5" gives false. Null gives true. A bool false ("False") and a default
        /// DateTime do not parse, so they reach their own checks and give true.
        /// </summary>
        private static bool IsEqualToZero(object value)
        {

            if (value != null)
            {
                if (decimal.TryParse(value.ToString(), out decimal result))
                {
                    return result == decimal.Zero;
                }
            }
            if (value == null)
            {
                return true;
            }
            if (value is DateTime)
            {
                if ((DateTime)value == new DateTime())
                {
                    return true;
                }
            }
            if (value is bool)
            {
                if ((bool)value == false)
                {
                    return true;
                }
            }
            // Trimming removes every leading and trailing '+' and '-' before the string checks
            // below.
            value = value.ToString().Trim('+').Trim('-');
            // After trimming signs, any value longer than one character whose tail after the first
            // character is a zero amount counts as zero, so a currency-prefixed "₹0", "₹0.00" or
            // "$0" is hidden, and "-1" is treated as empty too.
            if (value.ToString() == string.Empty || value.ToString() == "₹0" || (value.ToString().Length > 1 && decimal.TryParse(value.ToString().Substring(1, value.ToString().Length - 1), out decimal tail) && tail == decimal.Zero) || value.ToString() == "-1" || value == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists the model properties whose zero or empty value hides their template section. A new
        /// optional field needs its name here and a visibility="[HideName]" attribute in the
        /// template before it can be hidden.
        /// </summary>
        private static bool IsValidNameForHide(string propName)
        {
            if (propName == "IGST" || propName == "CESS" || propName == "CGST" || propName == "SGST" || propName == "TotalDiscount"
                || propName == "PreviousBalance"
                 || propName == "StoreLogo"
                || propName == "StampLogo"
                || propName == "Deposited"
                || propName == "TotalDiscountInPercentage" ||
                propName == "QRCodeUPIPayment" || propName == "QRCodeUPIPayment"
                || propName == "TermsAndConditions"
               || propName == "ClientGST"
               || propName == "ClientAdhaarNumber"
               || propName == "Transporter"
               || propName == "ReferenceNumber"
               || propName == "EWayBillNumber"
               || propName == "VehicleNumber"
               || propName == "PartB"
               || propName == "ShippedToName"
               || propName == "ShippedToAddress"
               || propName == "PurchaseInvoiceNumber"
               || propName == "StoreLicenseNumber"
               || propName == "RoundOff"
               || propName == "StoreGST"
               || propName == "Description"
               || propName == "WorkOrderNumber"
               || propName == "DueDate"
               || propName == "BankDetails"
               || propName == "QRCodeGoogleReviewImagePath"
                 || propName == "QRCodeMenuImagePath" || propName == "PanCardNumber"
            || propName == "CESS1"
            || propName == "BottomAD"
             || propName == "DispatchFrom"
          || propName == "ServicesTotal" || propName == "Total" || propName == "CESS2" || propName == "CESS3" || propName == "Insurance"
                || propName == "AdCESS" || propName == "HeaderRight" || propName == "HeaderCenter" || propName == "NonTaxableAmountTotal" || propName == "GrossSale"
                || propName == "HeadLine1" || propName == "HeadLine2" || propName == "FooterLine" || propName == "FooterLine2"
                || propName == "HSNWise" || propName == "GSTTaxSlabWise")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists the product columns that may be dropped when no product has a non-zero value for
        /// them; other columns always stay.
        /// </summary>
        private static bool IsValidProductPropertyForHide(string propName)
        {
            return propName == "Discount" || propName == "DiscountAmount" ||
                propName == "GST" || propName == "GSTTaxSlab" ||
                propName == "MFRName" || propName == "ProductCode" ||
                propName == "MFGDate" || propName == "HSNCode" ||
                propName == "MRP" || propName == "ExpiryDate" ||
                propName == "Packing" || propName == "BatchNumber" || propName == "Weight" || propName == "NonTaxablePrice" || propName == "NonTaxableAmount" || propName == "Quantity";
        }




        /// <summary>
        /// Each call fills one list placeholder, then chooses layout sizes by row count. Example:
        /// 30 products set "[BillHeight]" to 1700px first, so the later 1300px replace finds no
        /// token; 20 products give 1300px, and 10 or a null list give 1100px. More than 19 rows
        /// switch "[Position]" to relative flow.
        /// </summary>
        private string AddProducts<T>(string text, PropertyInfo propInvoiceModel, List<T> products, string tableName, string trId = "main")
        {
            // The script is swapped out before LoadXml so the XML parser never sees it; it is
            // restored once the table text is built.
            var match = ReplaceScriptTagWithFixedString(ref text);
            var xdDoc = new XmlDocument();
            xdDoc.LoadXml(text);

            if (IsNesttedTable(xdDoc, trId))
            {
                // The nested path serializes this document back to text, so it is reloaded with
                // whitespace kept. The normal path only queries header cells and edits the string,
                // so the first load is enough there.
                xdDoc.PreserveWhitespace = true;
                xdDoc.LoadXml(text);
                ProcessNestedTable(ref text, propInvoiceModel, products, xdDoc, trId, tableName);
            }
            else
            {
                ProcessNormalTable(ref text, propInvoiceModel, products, xdDoc, tableName);
            }

            text = RestoreScriptTag(text, match);
            if (products?.Count > 25)
            {
                text = text.Replace("[BillHeight]", "1700px");
            }
            if (products?.Count > 15)
            {
                text = text.Replace("[BillHeight]", "1300px");
            }
            else
            {
                text = text.Replace("[BillHeight]", "1100px");
            }
            if (products?.Count > 19)
            {
                text = text.Replace("[Position]", "relative;margin-top:10px");
                text = text.Replace("[SurveyBillHeight]", "1100px");
            }
            else
            {
                text = text.Replace("[Position]", "absolute");
                text = text.Replace("[SurveyBillHeight]", "950px");
            }
            return text;
        }

        /// <summary>
        /// Puts the first captured script back at every "[SCRIPT_TAG]" marker.
        /// </summary>
        private static string RestoreScriptTag(string text, Match match)
        {
            text = text.Replace("[SCRIPT_TAG]", match.Value);
            return text;
        }

        /// <summary>
        /// With Singleline, '.' also matches line breaks, and the lazy match stops at the nearest
        /// "&lt;/script&gt;". Every script block is replaced, but only the first match is returned.
        /// </summary>
        private static Match ReplaceScriptTagWithFixedString(ref string text)
        {
            var match = Regex.Match(text, "<script.*?</script>", RegexOptions.Singleline);
            text = Regex.Replace(text, "<script.*?</script>", "[SCRIPT_TAG]", RegexOptions.Singleline);
            return match;
        }

        /// <summary>
        /// Uses the tr with id trId as a row template. It clones that row once per item, removes
        /// the template row itself, serializes the document back to text, then drops the rows plus
        /// an empty "&lt;tr&gt;&lt;/tr&gt;" into the property's placeholder. When no such row
        /// exists, the text is left untouched.
        /// </summary>
        private void ProcessNestedTable<T>(ref string text, PropertyInfo propInvoiceModel, List<T> products, XmlDocument xdDoc, string trId, string tableName)
        {
            var table = new StringBuilder();
            var sbTR = new StringBuilder();
            // The pattern match only binds xnMainTR; the empty branch continues and the else
            // returns.
            if (xdDoc.DocumentElement.SelectSingleNode("//tr[@id='" + trId + "']") is XmlNode xnMainTR)
            {
            }
            else
            {
                return;
            }
            // The rows are collected in table; the returned builder is cleared right away and
            // reused only for the closing empty row.
            sbTR = ReplaceValuesInHtmlTemplate(products, table, sbTR, xnMainTR);
            sbTR.Clear();
            sbTR.Append("<tr>");
            sbTR.Append("</tr>");
            table.AppendLine(sbTR.ToString());
            xnMainTR.ParentNode.RemoveChild(xnMainTR);
            text = xdDoc.DocumentElement.OuterXml;
            var tablePlaceholder = "[" + propInvoiceModel.Name + "]";
            if (text.Contains(tablePlaceholder))
            {
                text = text.Replace(tablePlaceholder, table.ToString());
            }
            text = HideColumns(text, products);
        }

        /// <summary>
        /// For each item, a copy of the template row's XML has every "[Prop]" replaced with the
        /// encoded value. For names containing ProductCode, newlines become "&lt;br/&gt;" after
        /// encoding so the break tag survives. A null list adds no rows to table.
        /// </summary>
        private static StringBuilder ReplaceValuesInHtmlTemplate<T>(List<T> products, StringBuilder table, StringBuilder sbTR, XmlNode xnMainTR)
        {
            if (products == null) return new StringBuilder(xnMainTR.OuterXml);
            foreach (var product in products)
            {
                sbTR = new StringBuilder();
                var newMainTR = xnMainTR.OuterXml;
                foreach (var productProperty in product.GetType().GetProperties())
                {
                    var propName = productProperty.Name;
                    var value = WebUtility.HtmlEncode(Convert.ToString(productProperty.GetValue(product, null)));
                    if (propName.Contains("ProductCode"))
                    {
                        value = value.Replace("\n", "<br/>");
                    }
                    newMainTR = newMainTR.Replace("[" + propName + "]", value);
                }
                table.AppendLine(newMainTR);
            }

            return sbTR;
        }

        /// <summary>
        /// The candidate columns come from the first product. A candidate survives only if every
        /// product has a zero or empty value for it. Example: if all rows have Discount "0" and one
        /// has MRP "45", only Discount's visibility="[HideDiscount]" becomes the display:none
        /// marker that the final pass removes. A null or empty list hides nothing.
        /// </summary>
        private static string HideColumns<T>(string text, List<T> products)
        {
            var toBeRemoved = new List<string>();
            bool toBeRemovedFilled = false;
            if (products == null) return text;
            foreach (var product in products)
            {
                var properties = product.GetType().GetProperties();
                // The candidate list is built from the first product's properties only.
                if (!toBeRemovedFilled)
                {
                    toBeRemoved = properties.Where(x => IsValidProductPropertyForHide(x.Name)).Select(x => x.Name).ToList();
                    toBeRemovedFilled = true;
                }

                foreach (var productProperty in properties)
                {
                    var propName = productProperty.Name;
                    var value = Convert.ToString(productProperty.GetValue(product, null));
                    if (IsValidProductPropertyForHide(productProperty.Name) && !IsEqualToZero(value))
                    {
                        if (toBeRemoved.Contains(productProperty.Name))
                            toBeRemoved.Remove(propName);
                    }
                }
            }
            foreach (var unwantedColumn in toBeRemoved)
            {
                if (IsValidProductPropertyForHide(unwantedColumn))
                {
                    string toRemovePart = "visibility=\"[Hide" + unwantedColumn + "]\"";
                    if (text.Contains(toRemovePart))
                    {
                        text = text.Replace(toRemovePart, "style=\"visibility:false;display:none;\"");
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Builds rows from the header cells of table name=tableName, replacing a null-list
        /// placeholder with nothing. A null list returns straight away, so GenerateInvoice's
        /// generic step later fills "[Products]" with "". An empty list yields only
        /// "&lt;tr&gt;&lt;/tr&gt;" and hides no columns.
        /// </summary>
        private static void ProcessNormalTable<T>(ref string text, PropertyInfo propInvoiceModel, List<T> products, XmlDocument xdDoc, string tableName = "products")
        {
            if (products == null) return;
            var table = new StringBuilder();
            var sbTR = new StringBuilder();
            List<string> toBeRemoved = null;
            foreach (var product in products)
            {
                sbTR = new StringBuilder();
                // When the header has no th cells, its td cells are used instead and rows get no
                // height style.
                var xnlTH = xdDoc.SelectNodes($"//table[@name='" + tableName + "']/thead/tr/th");
                if (xnlTH.Count == 0)
                {
                    xnlTH = xdDoc.SelectNodes($"//table[@name='" + tableName + "']/thead/tr/td");
                    sbTR.Append("<tr>");
                }
                else
                {
                    sbTR.Append("<tr style=\"height:20\">");
                }

                CreateTDs(sbTR, xnlTH);
                sbTR.Append("</tr>");
                var row = sbTR.ToString();
                var properties = product.GetType().GetProperties();

                if (toBeRemoved == null)
                {
                    // Seeded with every property name of the first product; only hideable names
                    // are acted on at the end.
                    toBeRemoved = properties.Select(x => x.Name).ToList();
                }
                foreach (var productProperty in properties)
                {
                    var propName = productProperty.Name;
                    var value = Convert.ToString(productProperty.GetValue(product, null));
                    row = row.Replace("[" + propName + "]", WebUtility.HtmlEncode(value));
                    // One non-zero value in any product keeps that column.
                    if (IsValidProductPropertyForHide(productProperty.Name) && !IsEqualToZero(value))
                    {
                        if (toBeRemoved.Contains(productProperty.Name))
                            toBeRemoved.Remove(propName);
                    }
                }
                table.AppendLine(row);
            }
            sbTR.Clear();
            sbTR.Append("<tr>");
            sbTR.Append("</tr>");
            table.AppendLine(sbTR.ToString());
            var tablePlaceholder = "[" + propInvoiceModel.Name + "]";
            if (text.Contains(tablePlaceholder))
            {
                text = text.Replace(tablePlaceholder, table.ToString());
            }
            foreach (var unwantedColumn in toBeRemoved ?? new List<string>())
            {
                if (IsValidProductPropertyForHide(unwantedColumn))
                {
                    // Replacing the bare token covers both the single-quoted cell attributes from
                    // AddAttrbiute and the header's own attribute, so the whole column becomes
                    // visibility='false'.
                    text = text.Replace("[Hide" + unwantedColumn + "]", "false");
                }

            }
        }

        /// <summary>
        /// Either marker selects the row-template path: a table with type='nested' anywhere, or a
        /// tr with the given id anywhere in the document.
        /// </summary>
        private bool IsNesttedTable(XmlDocument xdDoc, string trId)
        {
            var nestedTable = xdDoc.SelectSingleNode("//table[@type='nested']");
            var mainTr = xdDoc.DocumentElement.SelectSingleNode("//tr[@id='" + trId + "']");
            return nestedTable != null || mainTr != null;
        }

        /// <summary>
        /// Word markup is filled by replacing "Nameindex" tokens; each product replaces the first
        /// token of each name that is left, so the products fill the rows in turn.
        /// </summary>
        private string AddProductsInWordML(string text, PropertyInfo propInvoiceModel, List<Product> products)
        {
            var xdDoc = new XmlDocument();
            // Loading here parses the markup only; the token replacement below works on the raw
            // text, not on this document.
            xdDoc.LoadXml(text);
            foreach (var product in products)
            {
                foreach (var propProduct in product.GetType().GetProperties())
                {
                    var propName = propProduct.Name;
                    var value = Convert.ToString(propProduct.GetValue(product, null));
                    // Each pass replaces only the first remaining "Nameindex" token, so the Nth
                    // product fills the Nth row. A match evaluator is used so a '$' in the value
                    // is inserted literally instead of being read as a substitution pattern.
                    text = new Regex(Regex.Escape(propName + "index")).Replace(text, _ => WebUtility.HtmlEncode(value), 1);
                }
            }
            return text;
        }

        /// <summary>
        /// One static logger named after this class, shared by the instance and static methods.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
