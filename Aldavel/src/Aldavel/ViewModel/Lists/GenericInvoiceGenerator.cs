/*
 * Fills an XML/HTML invoice template from a model through reflection and writes the result to a
 * file. GenerateInvoice replaces each "[PropertyName]" with the HTML-encoded value. For the
 * Products property it calls AddProducts, which picks the nested path (a template row with an id
 * is copied for each product) or the normal path (rows are built from the header cells' value
 * attributes through CreateTDs and AddTd). Both product paths hide discount or GST columns that
 * are zero for every product, by rewriting "[Hide<Prop>]" markers. The filled text is then parsed,
 * elements with visibility='false' are removed, and the output is saved.
 */
using CommonLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using Aldavel.Model;

namespace Aldavel.ViewModel.Lists
{
    public class GenericInvoiceGenerator
    {
        #region Private member fields
        private readonly ICommonFuncDI _commonFuncDI;

        public GenericInvoiceGenerator()
        {
            _commonFuncDI = new CommonFuncDI();
        }

        #endregion

        #region Public functions
        /// <summary>
        /// P is the element type of the model's Products property, and the cast below requires that
        /// property to be a List&lt;P&gt;. Other property types are only turned into text.
        /// </summary>
        public void GenerateInvoice<T, P>(string templateFilePath, string invoicePath, T invoiceModel)
        {
            var text = File.ReadAllText(templateFilePath);
            foreach (PropertyInfo propInvoiceModel in invoiceModel.GetType().GetProperties())
            {
                Console.WriteLine("{0}={1}", propInvoiceModel.Name, propInvoiceModel.GetValue(invoiceModel, null));
                var value = propInvoiceModel.GetValue(invoiceModel, null);

                // Products rows are expanded before the generic replacement below. That
                // replacement then finds no "[Products]" left to overwrite.
                if (propInvoiceModel.Name == "Products")
                {
                    var products = (List<P>)value;
                    text = AddProducts(text, propInvoiceModel, products, "products", "main");
                }

                if (value == null)
                {
                    value = "";
                }

                // HTML encoding keeps the text parseable as XML later: "A & B" becomes "A &amp;
                // B".
                text = text.Replace("[" + propInvoiceModel.Name + "]", WebUtility.HtmlEncode(value.ToString()));
            }


            try
            {
                bool fileHasDeletedElements = false;
                var xdHtml = new XmlDocument();
                xdHtml.PreserveWhitespace = true;
                // LoadXml requires the whole filled template to be well-formed XML. If parsing or
                // saving throws, the catch writes the substituted text without removing any hidden
                // elements.
                xdHtml.LoadXml(text);
                // visibility='false' comes from "[Hide<Prop>]" markers that ProcessNormalTable or
                // Hide rewrote to false.
                var xnHidden = xdHtml.SelectNodes(@"//*[@visibility='false']");
                foreach (XmlNode node in xnHidden)
                {
                    fileHasDeletedElements = true;
                    node.ParentNode.RemoveChild(node);
                }

                // The DOM is re-serialized only when something was removed, so a template with
                // nothing hidden is written byte-for-byte as substituted.
                if (fileHasDeletedElements)
                {
                    xdHtml.Save(invoicePath);
                }
                else
                {
                    File.WriteAllText(invoicePath, text);
                }
            }
            catch (Exception)
            {
                File.WriteAllText(invoicePath, text);
            }
        }


        /// <summary>
        /// Turns the marker visibility="[HideIGST]" (name "IGST") into visibility="false"
        /// hidden="true", so GenerateInvoice's removal query matches that element. Text without the
        /// marker is returned unchanged.
        /// </summary>
        private static string Hide(string text, string name)
        {
            var hideStringName = "visibility=\"[Hide" + name + "]\"";

            if (text.Contains(hideStringName))
            {
                var hiddenAttr = "hidden=\"true\"";
                var visibilityAttr = "visibility=\"false\"";
                text = text.Replace(hideStringName, visibilityAttr + " " + hiddenAttr);
            }
            return text;
        }

        /// <summary>
        /// StreamReader detects a byte-order mark and otherwise decodes as UTF-8.
        /// </summary>
        private string ConvertBytesToString(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var sr = new StreamReader(ms))
            {
                return sr.ReadToEnd();
            }
        }
        #endregion

        #region Private functions
        /* 
         <table style="margin-top:12px" name="hsncodes">
         <thead>
            <tr>
               <th value="HSNCode|GSTTaxSlab1|GstAmount1|GSTTaxSlab2|GstAmount2|GSTTaxSlab3|GstAmount3|GSTTaxSlab4|GstAmount4" />
            </tr>
         </thead>
      </table>
      */
        private string AddHSNCodes(string text, PropertyInfo propInvoiceModel, List<HSNCode> hSNCodes)
        {
            // A null list leaves the text untouched, including its placeholder.
            if (hSNCodes == null)
            {
                return text;
            }

            var xdHtml = new XmlDocument();
            xdHtml.LoadXml(text);
            var sbAllProducts = new StringBuilder();
            var sbTR = new StringBuilder();
            foreach (var product in hSNCodes)
            {
                sbTR = new StringBuilder();
                // The row layout comes from the th cells of the table named "hsncodes". Each
                // cell's value attribute lists property placeholders separated by '|'.
                var xnlTH = xdHtml.SelectNodes(@"//table[@name='hsncodes']/thead/tr/th");
                sbTR.Append("<tr style=\"height:20\">");
                CreateTDs(sbTR, xnlTH);
                sbTR.Append("</tr>");
                var eachTR = sbTR.ToString();
                foreach (PropertyInfo prop in product.GetType().GetProperties())
                {
                    var nameProp = prop.Name;
                    var valueProp = Convert.ToString(prop.GetValue(product, null));
                    // Unlike product rows, HSN values are inserted here without HTML encoding.
                    eachTR = eachTR.Replace("[" + nameProp + "]", valueProp);
                }

                sbAllProducts.AppendLine(eachTR);
            }

            // An empty <tr></tr> follows the data rows.
            sbTR.Clear();
            sbTR.Append("<tr>");
            sbTR.Append("</tr>");

            sbAllProducts.AppendLine(sbTR.ToString());
            if (text.Contains("[" + propInvoiceModel.Name + "]"))
                text = text.Replace("[" + propInvoiceModel.Name + "]", sbAllProducts.ToString());
            return text;
        }

        /// <summary>
        /// Each header cell with a value attribute produces one td per '|'-separated name, and
        /// cells without one produce nothing. For example, value="HSNCode|GstAmount1" yields
        /// &lt;td&gt;[HSNCode]&lt;/td&gt;&lt;td&gt;[GstAmount1]&lt;/td&gt;.
        /// </summary>
        private static void CreateTDs(StringBuilder sbTR, XmlNodeList xnlTH)
        {
            foreach (XmlNode thNode in xnlTH)
            {
                string arrValue = null;
                if (thNode.Attributes["value"] != null)
                {
                    arrValue = thNode.Attributes["value"].Value;
                    var visiblityAttrib = thNode.Attributes["visibility"];
                    // Split on a string without '|' would also give one element, so both branches
                    // emit the same cells for a single name.
                    if (!arrValue.Contains("|"))
                    {
                        AddTd(sbTR, visiblityAttrib, arrValue);
                    }
                    else
                    {
                        var arrValues = arrValue.Split('|');
                        for (int i = 0; i < arrValues.Length; i++)
                        {
                            AddTd(sbTR, visiblityAttrib, arrValues[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A header without a visibility attribute gives a bare td. Otherwise the attribute is
        /// copied to every td generated from that header.
        /// </summary>
        private static void AddTd(StringBuilder sbTR, XmlAttribute visiblityAttrib, string arrValue, XmlAttribute colSpanAttrib = null)
        {
            if (visiblityAttrib == null)
            {
                sbTR.Append("<td>[" + arrValue + "]</td>");
            }
            else
            {
                AddAttrbiute(sbTR, visiblityAttrib, arrValue, colSpanAttrib);
            }
        }

        private static void AddAttrbiute(StringBuilder sbTR, XmlAttribute visiblityAttrib, string arrValue, XmlAttribute colSpanAttrib)
        {
            // The attribute value is copied verbatim in single quotes, e.g.
            // visibility='[HideDiscount]'. ProcessNormalTable later replaces only the
            // "[HideDiscount]" part, so the quote style does not matter there.
            var attribute = visiblityAttrib.Name + "='" + visiblityAttrib.Value + "'";
            sbTR.Append("<td " + attribute + " " + colSpanAttrib + ">[" + arrValue + "]</td>");
        }

        private bool HideGST(string name, object value)
        {
            // This is true only for the exact string "No", so "no" or "false" does not count.
            if (name == "BillWithGST" && value.ToString() == "No")
            {
                return true;
            }

            return false;
        }

        private bool IsQuotation(string name, object value)
        {
            // The name is checked first, so Enum.Parse (case-insensitive) runs only for
            // TransactionType. A text that names no member makes it throw ArgumentException.
            if (name == "TransactionType" && (TransactionType)Enum.Parse(typeof(TransactionType), value.ToString(), true) == TransactionType.Quotation)
            {
                return true;
            }

            return false;
        }

        private bool IsCashMode(string name, object value)
        {
            // Same pattern as IsQuotation, matching InvoiceType.Cash.
            if (name == "InvoiceType" && (InvoiceType)Enum.Parse(typeof(InvoiceType), value.ToString(), true) == InvoiceType.Cash)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Callers pass strings from Convert.ToString, which turns null into "". Numeric text is
        /// compared as a decimal, so "0.00" counts as zero.
        /// </summary>
        private static bool IsEqualToZero(object value)
        {
            decimal v;
            if (value != null && decimal.TryParse(value.ToString(), out v))
            {
                return v == 0;
            }
            else
            {
                // Text that does not parse as a number counts as zero when it is empty, is "₹0",
                // or is any one character followed by "0", such as "$0".
                return value.ToString() == string.Empty || value.ToString() == "₹0" || (value.ToString().Length > 1 && value.ToString().Substring(1, value.ToString().Length - 1) == "0") || value.ToString() == "-1";
            }
        }

        private static bool IsValidNameForHide(string propName)
        {
            // These are the fixed invoice-level property names that are eligible for hiding.
            return propName == "IGST" || propName == "CESS" || propName == "CGST" || propName == "SGST" || propName == "TotalDiscount"
                || propName == "PreviousBalance" || propName == "StoreLogo" || propName == "StampLogo" || propName == "Deposited" || propName == "TotalDiscountInPercentage";
        }

        private static bool IsValidProductPropertyForHide(string propName)
        {
            // These are the only product columns that can be hidden when every product's value is
            // zero.
            return propName == "Discount" || propName == "DiscountAmount" ||
                    propName == "GST" || propName == "GSTTaxSlab";
        }

        private string AddProducts<T>(string text, PropertyInfo propInvoiceModel, List<T> products,
            string tableName, string trId = "main")
        {
            var xdDoc = new XmlDocument();
            // This first parse only decides which path to take.
            xdDoc.LoadXml(text);

            if (IsNesttedTable(xdDoc, trId))
            {
                // The nested path serializes the DOM back into text, so it reloads with whitespace
                // preserved to keep the template's layout. The normal path only reads header
                // cells.
                xdDoc.PreserveWhitespace = true;
                xdDoc.LoadXml(text);
                ProcessNestedTable(ref text, propInvoiceModel, products, xdDoc, trId, tableName);
            }
            else
            {
                ProcessNormalTable(ref text, propInvoiceModel, products, xdDoc, tableName);
            }
            return text;
        }

        private void ProcessNestedTable<T>(ref string text, PropertyInfo propInvoiceModel, List<T> products,
            XmlDocument xdDoc, string trId, string tableName)
        {
            var sbAllProducts = new StringBuilder();
            var sbEachProduct = new StringBuilder();
            // The row template is the first element anywhere in the document whose id equals trId.
            var trElement = xdDoc.DocumentElement.SelectSingleNode(@"//*[@id='" + trId + "']");

            // When the table is detected only through type='nested' and no element carries this
            // id, the text is returned unchanged.
            if (trElement == null)
            {
                return;
            }

            foreach (T product in products)
            {
                sbEachProduct = new StringBuilder();
                // Each product gets its own copy of the template row's markup, with its
                // placeholders filled in.
                var eachTR = trElement.OuterXml;
                foreach (PropertyInfo prop in product.GetType().GetProperties())
                {
                    var propName = prop.Name;
                    var propValue = Convert.ToString(prop.GetValue(product, null));

                    eachTR = eachTR.Replace("[" + propName + "]", WebUtility.HtmlEncode(propValue));
                }
                sbAllProducts.AppendLine(eachTR);
            }
            sbEachProduct.Clear();
            sbAllProducts.AppendLine(sbEachProduct.ToString());

            // The template row is removed from the DOM before re-serializing. The rows are then
            // spliced in wherever "[Products]" appears, so that placeholder must exist outside the
            // template row.
            trElement.ParentNode.RemoveChild(trElement);
            text = xdDoc.DocumentElement.OuterXml;

            string lookFor = "[" + propInvoiceModel.Name + "]";
            if (text.Contains(lookFor))
            {
                text = text.Replace(lookFor, sbAllProducts.ToString());
            }

            // This starts from the hide-eligible names of the first product. A name is dropped as
            // soon as any product has a non-zero value for it, so only columns that are zero for
            // all products remain. With no products, the list stays null and nothing is hidden.
            List<string> props = null;
            foreach (T product in products)
            {
                var productProperties = product.GetType().GetProperties();
                if (props == null)
                {
                    props = productProperties.Where(x => IsValidProductPropertyForHide(x.Name)).Select(x => x.Name).ToList();
                }

                foreach (var prop in productProperties)
                {
                    var propName = prop.Name;
                    var propValue = Convert.ToString(prop.GetValue(product, null));
                    if (IsValidProductPropertyForHide(prop.Name) && !IsEqualToZero(propValue) && props.Contains(prop.Name))
                    {
                        props.Remove(propName);
                    }
                }
            }

            foreach (var prop in props ?? new List<string>())
            {
                if (IsValidProductPropertyForHide(prop))
                {
                    var hideStringName1 = "visibility=\"[Hide" + prop + "]\"";
                    if (text.Contains(hideStringName1))
                    {
                        // The nested path hides columns with an inline style rather than
                        // visibility='false'. These elements therefore survive GenerateInvoice's
                        // removal step and are only hidden when rendered.
                        text = text.Replace(hideStringName1, "style=\"visibility:false;display:none;\"");
                    }
                }
            }
        }

        private static void ProcessNormalTable<T>(ref string text, PropertyInfo propInvoiceModel, List<T> products,
            XmlDocument xdDoc, string tableName = "products")
        {
            var sbEachProduct = new StringBuilder();
            var sbTR = new StringBuilder();
            List<string> props = null;
            foreach (T product in products)
            {
                sbTR = new StringBuilder();
                // The header is queried again for every product. The result is the same each time
                // because the DOM is not changed here.
                var xnlTH = xdDoc.SelectNodes(@"//table[@name='" + tableName + "']/thead/tr/th");

                // When the thead has no th cells, its td cells define the row instead, and the row
                // is opened without the height style.
                if (xnlTH.Count == 0)
                {
                    xnlTH = xdDoc.SelectNodes(@"//table[@name='" + tableName + "']/thead/tr/td");
                    sbTR.Append("<tr>");
                }
                else
                {
                    sbTR.Append("<tr style=\"height:20\">");
                }
                CreateTDs(sbTR, xnlTH);
                sbTR.Append("</tr>");
                var eachTR = sbTR.ToString();
                var productProperties = product.GetType().GetProperties();
                if (props == null)
                {
                    // This list starts with all property names, but only hide-eligible names are
                    // ever removed or acted on.
                    props = productProperties.Select(x => x.Name).ToList();
                }
                foreach (PropertyInfo prop in productProperties)
                {
                    var propName = prop.Name;
                    var propValue = Convert.ToString(prop.GetValue(product, null));
                    eachTR = eachTR.Replace("[" + propName + "]", WebUtility.HtmlEncode(propValue));

                    if (IsValidProductPropertyForHide(prop.Name) && !IsEqualToZero(propValue) && props.Contains(prop.Name))
                    {
                        props.Remove(propName);
                    }
                }

                sbEachProduct.AppendLine(eachTR);
            }

            // An empty <tr></tr> is appended after the product rows.
            sbTR.Clear();
            sbTR.Append("<tr>");
            sbTR.Append("</tr>");
            sbEachProduct.AppendLine(sbTR.ToString());
            string lookFor = "[" + propInvoiceModel.Name + "]";

            if (text.Contains(lookFor))
            {
               text = text.Replace(lookFor, sbEachProduct.ToString());
            }

            foreach (var prop in props ?? new List<string>())
            {
                if (IsValidProductPropertyForHide(prop))
                {
                    // The marker is replaced everywhere in the text, in both the header and the
                    // body cells. This gives visibility="false" or visibility='false', which
                    // GenerateInvoice then removes. For example, if every product has Discount
                    // "0", "[HideDiscount]" becomes "false".
                    text = text.Replace("[Hide" + prop + "]", "false");
                }
            }
        }

        private bool IsNesttedTable(XmlDocument xdDoc, string trId)
        {
            var nested = xdDoc.SelectSingleNode("//table[@type='nested']");
            var trElement = xdDoc.DocumentElement.SelectSingleNode(@"//*[@id='" + trId + "']");
            // Either signal selects the nested path: any table with type='nested', or any element
            // whose id equals trId ("main" by default).
            return nested != null || trElement != null;
        }

        private string AddProductsInWordML(string text, PropertyInfo propInvoiceModel, List<Aldavel.Model.ViewModelBase.Product> products)
        {
            var xdDoc = new XmlDocument();
            // LoadXml throws XmlException if the text is not well-formed, before any replacement
            // is made.
            xdDoc.LoadXml(text);
            foreach (var product in products)
            {
                foreach (PropertyInfo prop in product.GetType().GetProperties())
                {
                    var propName = prop.Name;
                    var propValue = Convert.ToString(prop.GetValue(product, null));
                    // Tokens are the bare name plus "index", such as "Nameindex", with no
                    // brackets. The first product replaces every occurrence, so later products
                    // find nothing left to replace.
                    text = text.Replace(propName + "index", propValue);
                }
            }

            return text;
        }
        #endregion
    }
}
