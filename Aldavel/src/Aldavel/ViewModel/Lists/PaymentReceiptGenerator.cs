/*
 * Produces a payment receipt from a template. Each "[PropertyName]" token is replaced with the
 * matching value from PaymentReceiptModel. The PaymentItem list is first expanded into table rows
 * by AddPaymentItems, and then the general replacement runs. The output file is written again
 * after every property, so its final contents hold all the substitutions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Aldavel.Model.ViewModelBase;

namespace Aldavel.ViewModel.Lists
{
    public class PaymentReceiptGenerator
    {
        #region Public functions
        public void GeneratePaymentReceipt(string templateFilePath, string invoicePath, PaymentReceiptModel invoiceModel)
        {
            var text = File.ReadAllText(templateFilePath);
            foreach (PropertyInfo propInvoiceModel in invoiceModel.GetType().GetProperties())
            {
                Console.WriteLine("{0}={1}", propInvoiceModel.Name, propInvoiceModel.GetValue(invoiceModel, null));
                var value = propInvoiceModel.GetValue(invoiceModel, null);

                // AddPaymentItems replaces the "[PaymentItem]" token with rows, so the general
                // replacement below finds no "[PaymentItem]" token left. This cast requires the
                // property to hold a List<PaymentItemModel>.
                if (propInvoiceModel.Name == "PaymentItem")
                {
                    var products = (List<PaymentItemModel>)value;
                    text = AddPaymentItems(text, propInvoiceModel, products);
                }

                // A null becomes empty text, so the token disappears instead of ToString throwing.
                if (value == null)
                {
                    value = "";
                }
                text = text.Replace("[" + propInvoiceModel.Name + "]", value.ToString());

                File.WriteAllText(invoicePath, text);
            }
        }

        /// <summary>
        /// Each item gives a row fragment with Description and DepositAmount cells, filled by
        /// reflection. The fragments replace the list property's token.
        /// </summary>
        private string AddPaymentItems(string text, PropertyInfo propInvoiceModel, List<PaymentItemModel> products)
        {
            var sbEachProduct = new StringBuilder();

            foreach (var product in products)
            {
                var eachTR = " <tr>\r\n      <td>[Description]</td>\r\n      <td>[DepositAmount]</td>";
                                    
                foreach (PropertyInfo prop in product.GetType().GetProperties())
                {
                    var nameProp = prop.Name;
                    var valueProp = Convert.ToString(prop.GetValue(product, null));
                    eachTR = eachTR.Replace("[" + nameProp + "]", valueProp);
                }

                sbEachProduct.AppendLine(eachTR);
            }

            text = text.Replace("[" + propInvoiceModel.Name + "]", sbEachProduct.ToString());
            return text;
        }
        #endregion
    }
}
