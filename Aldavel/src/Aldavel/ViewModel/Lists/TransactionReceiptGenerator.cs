/*
 * Fills an HTML receipt template from a PartnerTransactionDetailModel by reflection: each public
 * property's value replaces its [Name] placeholder, and the Transactions list is expanded into one
 * table row per item, copied from the template row with id main. HideColumns then hides the
 * SNumber or Description column when every item's value for it counts as zero under IsEqualToZero.
 * The finished text is written to invoicePath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Documents;
using System.Xml;
using Aldavel.Model.ViewModelBase;

namespace Aldavel.ViewModel.Lists
{
    public class TransactionReceiptGenerator
    {
        public void GenerateTransactionReceipt( string templateFilePath, string invoicePath, PartnerTransactionDetailModel invoiceModel)
        {
            string receiptContent = System.IO.File.ReadAllText(templateFilePath);
            foreach (PropertyInfo prop in invoiceModel.GetType().GetProperties())
            {
                Console.WriteLine("{0}={1}", prop.Name, prop.GetValue(invoiceModel, null));
                object propValue = prop.GetValue(invoiceModel, null);
                // The template must parse as well-formed XML and contain a tr with id main; that
                // row is cut out and used as the pattern for each transaction.
                if (prop.Name == "Transactions")
                {
                    var transactionsItemModels = ((List<TransactionItemModel>)propValue);
                    //Removing base Transactions
                    XmlDocument doc = new XmlDocument();
                    // A null resolver keeps LoadXml from fetching any external DTD or entity.
                    doc.XmlResolver = null;
                    doc.LoadXml(receiptContent);
                    XmlNode xnMainTR = doc.DocumentElement.SelectSingleNode("//tr[@id='main']");
                    xnMainTR.ParentNode.RemoveChild(xnMainTR);
                    // OuterXml of the document element leaves out any XML declaration or doctype
                    // from the rest of the output.
                    receiptContent = doc.DocumentElement.OuterXml;

                    StringBuilder copies = new StringBuilder();

                    var replSts = ReplaceValuesInHtmlTemplate<TransactionItemModel>(transactionsItemModels, xnMainTR);
                    replSts.Append("<tr>"); replSts.Append("</tr>");
                    copies.AppendLine(replSts.ToString());
                    string propName = "[" + prop.Name + "]";

                    if (receiptContent.Contains(propName))
                        receiptContent = receiptContent.Replace(propName, copies.ToString());
                    receiptContent = HideColumns<TransactionItemModel>(receiptContent, transactionsItemModels);
                }
                // This also runs for Transactions, but its placeholder was already replaced above,
                // so the list's ToString finds no match.
                if (propValue == null)
                    propValue = "";
                receiptContent = receiptContent.Replace("[" + prop.Name + "]", propValue.ToString());
            }
            System.IO.File.WriteAllText(invoicePath, receiptContent);
        }

        /// <summary>
        /// Starts from the hideable property names of the first item and strikes out each one that
        /// any item has a non-zero value for; the surviving names have their
        /// visibility="[HideName]" attribute swapped for a display:none style. An empty list hides
        /// nothing.
        /// </summary>
        static string HideColumns<T>(string text, List<T> products)
        {
            List<string> hideCols = new List<string>();
            bool hideColsFilled = false;
            foreach (T item in products)
            {
                var props = item.GetType().GetProperties();
                // The candidate list is built from the first item's properties only.
                if (!hideColsFilled)
                {
                    hideCols = props.Where<PropertyInfo>((x) => IsValidProductPropertyForHide(x.Name)).Select<PropertyInfo, string>((x) => x.Name).ToList();
                    hideColsFilled = true;
                }
                foreach (PropertyInfo prop in props)
                {
                    string propName = prop.Name;
                    // Convert.ToString turns a null property into an empty string, which
                    // IsEqualToZero treats as zero.
                    string propValue = Convert.ToString(prop.GetValue(item, null));
                    if (IsValidProductPropertyForHide(prop.Name) && IsEqualToZero(propValue) == false && hideCols.Contains(prop.Name))
                        hideCols.Remove(propName);
                }
            }
            foreach (string columnName in hideCols)
            {
                if (IsValidProductPropertyForHide(columnName))
                {
                    string hideAttribute = "visibility=\"[Hide" + columnName + "]\"";
                    if (text.Contains(hideAttribute))
                        text = text.Replace(hideAttribute, "style=\"visibility:false;display:none;\"");
                }
            }
            return text;
        }

        /// <summary>
        /// Numeric text is zero only when it parses to 0; otherwise, after trimming + and - from
        /// both ends, empty text, ₹0 or any two-character text ending in 0 counts as zero. Example:
        /// $0 fails the decimal parse and its tail after the first character is 0, so it is zero;
        /// Paid has tail aid, so it is not.
        /// </summary>
        static bool IsEqualToZero(object value)
        {
            decimal resultVal;

            if (value != null && decimal.TryParse(value.ToString(), out resultVal))
            {
                return resultVal == decimal.Zero;
            }
            else if (value == null)
            {
                return true;
            }
            else
            {
                value = value.ToString().Trim('+').Trim('-');
                var result = value.ToString() == String.Empty || value.ToString() == "₹0" || (value.ToString().Length > 1 && value.ToString().Substring(1, value.ToString().Length - 1) == "0") || value.ToString() == "-1";
                return result;
            }
        }
        /// <summary>
        /// Only SNumber and Description can be hidden.
        /// </summary>
        static bool IsValidProductPropertyForHide(string propName)
        {

            return (propName == "SNumber" || propName == "Description");
        }

        /// <summary>
        /// Builds rows from a fixed inline row markup instead of the template: each item's
        /// [Property] placeholders are filled and [S.No] becomes a 1-based counter, so three items
        /// get 1, 2 and 3; the joined rows then replace the placeholder named after
        /// propInvoiceModel.
        /// </summary>
        private string AddTransaction(string text, PropertyInfo propInvoiceModel, List<TransactionItemModel> products)
        {
            StringBuilder copies = new StringBuilder();
            int counter = 1;
            foreach (var item in products)
            {
                var itemStr = " <tr>\r\n      <td>[S.No]</td>\r\n      <td>[TransactionDate]</td>\r\n   <td class=\"center\">[ReceiptNumber]</td>   <td class=\"right1\">[Amount]</td>\r\n\t" +
                    "<td class=\"right1\">[Payment]</td><td>[Description]</td><td>[Balance]</td>  </tr>";
                foreach (PropertyInfo prop in item.GetType().GetProperties())
                {
                    string propName = prop.Name;
                    string propValue = Convert.ToString(prop.GetValue(item, null));
                    itemStr = itemStr.Replace("[" + propName + "]", propValue);
                    itemStr = itemStr.Replace("[S.No]", counter.ToString());
                }
                copies.AppendLine(itemStr);
                counter++;
            }
            text = text.Replace("[" + propInvoiceModel.Name + "]", copies.ToString());
            return text;
        }

        /// <summary>
        /// Each item starts from a fresh copy of the pattern row's markup, so placeholders filled
        /// for one item never carry over to the next; ProductCode values have their newlines turned
        /// into &lt;br/&gt; line breaks.
        /// </summary>
        static StringBuilder ReplaceValuesInHtmlTemplate<T>(List<T> products, XmlNode xnMainTR)
        {
            StringBuilder productsReplStr = new StringBuilder();
            foreach (T item in products)
            {
                String htmlTemplate = xnMainTR.OuterXml;
                foreach (PropertyInfo prop in item.GetType().GetProperties())
                {
                    string propName = prop.Name;
                    string propValue = Convert.ToString(prop.GetValue(item, null));

                    if (propName.Contains("ProductCode"))
                    {
                        propValue = propValue.Replace("\n", "<br/>");
                    }

                    htmlTemplate = htmlTemplate.Replace("[" + propName + "]", propValue);
                }

                productsReplStr.AppendLine(htmlTemplate);
            }

            return productsReplStr;
        }
    }
}
