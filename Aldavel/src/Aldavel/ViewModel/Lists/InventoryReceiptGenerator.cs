/*
 * Fills a text template from an Inventory instance. It reads the template from disk, replaces
 * every "[PropertyName]" token with that property's value, found by reflection, and writes the
 * result to the output path. The private helpers work on lists of items with the same token style.
 * One builds table rows from a list, one fills rows from an XML template row, and one hides the
 * columns whose values are zero or empty for every item. IsEqualToZero and
 * IsValidProductPropertyForHide decide which values count as empty and which columns may be
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Aldavel.Model.ViewModelBase;

namespace Aldavel.ViewModel.Lists
{
    public class InventoryReceiptGenerator
    {
        #region Public functions
        /// <summary>
        /// Each property's value passes through Convert.ToString, so a null property becomes an
        /// empty string. Tokens that match no property name stay in the text unchanged. The output
        /// file is overwritten.
        /// </summary>
        public void GenerateInventoryReceipt(string templateFilePath, string invoicePath, Inventory invoiceModel)
        {
            var text = File.ReadAllText(templateFilePath);
            foreach (PropertyInfo propInvoiceModel in invoiceModel.GetType().GetProperties())
            {
                // Writes each name and value pair to the console, for example "StoreName=Main".
                Console.WriteLine("{0}={1}", propInvoiceModel.Name, propInvoiceModel.GetValue(invoiceModel, null));
                var value = propInvoiceModel.GetValue(invoiceModel, null);

                // String.Replace swaps every occurrence, so a token used several times in the
                // template is filled everywhere.
                text = text.Replace("[" + propInvoiceModel.Name + "]", Convert.ToString(value));
            }

            File.WriteAllText(invoicePath, text);
        }

        /// <summary>
        /// Starts with the hideable property names (SNumber, Description) and drops a name as soon
        /// as any item has a non-zero value for it. Whatever is left is zero or empty in every
        /// item, and its visibility="[HideName]" attribute becomes a hiding style. An empty list
        /// leaves the text unchanged.
        /// </summary>
        private static string HideColumns<T>(string text, List<T> products)
        {
            List<string> props = new List<string>();
            foreach (T product in products)
            {
                var productProperties = product.GetType().GetProperties();
                // Seeds the candidate list from the item's hideable property names while the list
                // is empty.
                if (props == null || props.Count == 0)
                {
                    props = productProperties.Where(x => IsValidProductPropertyForHide(x.Name)).Select(x => x.Name).ToList();
                }

                foreach (var prop in productProperties)
                {
                    var propName = prop.Name;
                    var propValue = Convert.ToString(prop.GetValue(product, null));
                    // A name survives only while every item seen so far has a zero-like value for
                    // it. For example, Description "abc" on any item keeps that column visible.
                    if (IsValidProductPropertyForHide(prop.Name) && !IsEqualToZero(propValue) && props.Contains(prop.Name))
                    {
                        props.Remove(propName);
                    }
                }
            }
            foreach (var prop in props)
            {
                if (IsValidProductPropertyForHide(prop))
                {
                    // For Description the searched attribute is visibility="[HideDescription]". A
                    // template without it is left as is.
                    var hideStringName1 = "visibility=\"[Hide" + prop + "]\"";
                    if (text.Contains(hideStringName1))
                    {
                        text = text.Replace(hideStringName1, "style=\"visibility:false;display:none;\"");
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Numeric text is compared with zero, so "0.00" gives true and "5" gives false. Null gives
        /// true. Other text has leading and trailing '+' and '-' stripped, then counts as zero when
        /// it is empty, "₹0", or a single character followed by "0". For example, "" gives true and
        /// "abc" gives false.
        /// </summary>
        private static bool IsEqualToZero(object value)
        {
            decimal v;
            // decimal.TryParse uses the current culture, so the decimal and group separators
            // follow the machine settings.
            if (value != null && decimal.TryParse(value.ToString(), out v))
            {
                return v == 0;
            }

            if (value == null)
            {
                return true;
            }

            value = value.ToString().Trim('+').Trim('-');
            return value.ToString() == string.Empty || value.ToString() == "₹0" || (value.ToString().Length > 1 && value.ToString().Substring(1, value.ToString().Length - 1) == "0") || value.ToString() == "-1";
        }

        /// <summary>
        /// Only these two property names are ever candidates for hiding.
        /// </summary>
        private static bool IsValidProductPropertyForHide(string propName)
        {
            return propName == "SNumber" || propName == "Description";
        }

        /// <summary>
        /// Builds one table row per item from the fixed row layout. Each "[PropName]" in the row is
        /// replaced with the item's value, and "[S.No]" becomes a counter starting at 1. The joined
        /// rows then replace the token named after propInvoiceModel in the text. Row tokens with no
        /// matching item property stay literal.
        /// </summary>
        private string AddTransaction(string text, PropertyInfo propInvoiceModel, List<TransactionItemModel> products)
        {
            var sbEachProduct = new StringBuilder();

            int sno = 1;
            foreach (var product in products)
            {
                var eachTR = " <tr>\r\n      <td>[S.No]</td>\r\n      <td>[TransactionDate]</td>\r\n" +
                                "   <td class=\"center\">[ReceiptNumber]</td>" +
                                "   <td class=\"right1\">[Amount]</td>\r\n" +
                                "	<td class=\"right1\">[Payment]</td>" +
                                    "<td>[Description]</td>" +
                                    "<td>[Balance]</td>" +
                                "  </tr>";
                foreach (PropertyInfo prop in product.GetType().GetProperties())
                {
                    var nameProp = prop.Name;
                    var valueProp = Convert.ToString(prop.GetValue(product, null));
                    eachTR = eachTR.Replace("[" + nameProp + "]", valueProp);
                    // Repeating this inside the loop is harmless, because once "[S.No]" has been
                    // replaced the later calls find nothing.
                    eachTR = eachTR.Replace("[S.No]", sno.ToString());
                }

                sbEachProduct.AppendLine(eachTR);
                sno++;
            }

            text = text.Replace("[" + propInvoiceModel.Name + "]", sbEachProduct.ToString());
            return text;
        }

        /// <summary>
        /// Uses the OuterXml of the template row as the pattern for each item. Newlines in
        /// properties whose names contain "ProductCode" become &lt;br/&gt; so they show as line
        /// breaks in HTML. Returns one line per item.
        /// </summary>
        private static StringBuilder ReplaceValuesInHtmlTemplate<T>(List<T> products, XmlNode xnMainTR)
        {
            var sbAllProducts = new StringBuilder();
            foreach (T product in products)
            {
                var eachTR = xnMainTR.OuterXml;
                foreach (PropertyInfo prop in product.GetType().GetProperties())
                {
                    var propName = prop.Name;
                    var propValue = Convert.ToString(prop.GetValue(product, null));
                    if (propName.Contains("ProductCode"))
                    {
                        propValue = propValue.Replace("\n", "<br/>");
                    }
                    eachTR = eachTR.Replace("[" + propName + "]", propValue);
                }
                sbAllProducts.AppendLine(eachTR);
            }

            return sbAllProducts;
        }
        #endregion
    }
}
