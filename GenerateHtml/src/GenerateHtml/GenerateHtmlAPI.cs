/*
 * Renders invoice HTML into the temp folder from a template and a model. GetHtml builds a cleaned
 * file name from the transaction head, then GenerateInvoice fills the template chosen by folder
 * and type. With vehicle details, a second pass uses that output as its own template and
 * overwrites it, so the passes must run in this order. With useNewFormat set, nothing is written
 * and null comes back.
 */
using CommonLib;
using EntityLayer;
using System.IO;

namespace Aldavel.GenerateHtml
{
    public class GenerateHtmlAPI
    {
        /// <summary>
        /// Supplies file-name cleaning; set once by the constructor.
        /// </summary>
        ICommonFuncDI _commonFuncDI;
        public GenerateHtmlAPI(ICommonFuncDI commonFuncDI)
        {
            _commonFuncDI = commonFuncDI;
        }
        public string GetHtml<I, V>(I invoiceModel, V vehicleDetail, string folderName, string type, TransactionHeadEntity
            transactionHead, bool isCleareTemp = true, bool useNewFormat = false)
        {
            // For example, "ABC Traders" and "12" become "ABCTraders_12" once spaces and colons
            // are stripped below.
            string fileName = transactionHead.PartyName + "_" + transactionHead.ReceiptNumber;
            fileName = _commonFuncDI.ReplaceInvalidCharForFileName(fileName);
            fileName = fileName.Replace(":", "").Replace(" ", "");
            var tempFileName = GenerateInvoice(invoiceModel, fileName, folderName, type, useNewFormat);
            if (vehicleDetail != null)
            {
                // This rebuilds the same path the first pass wrote, as an absolute path, so the
                // second pass reads and overwrites that file.
                tempFileName = Path.GetTempPath();
                tempFileName = tempFileName + @"\" + fileName + ".html";
                if (File.Exists(tempFileName))//if main html file exist then add vehicle details to this file
                {
                    tempFileName = GenerateInvoice(vehicleDetail, tempFileName, folderName, type, useNewFormat);
                }
            }
            return tempFileName;
        }

        string GenerateInvoice<I>(I invoiceModel, string fileName, string folderName = "InvoiceTemplates", string type = "sample1", bool useNewFormat = false)
        {
            InvoiceGenerator invoiceGenerator = new InvoiceGenerator();
            string tempFileName = null;
            if (useNewFormat == false)
            {
                if (Path.IsPathRooted(fileName) == false)
                {//Not absolute path then add temp path
                    tempFileName = Path.GetTempPath();
                    tempFileName = tempFileName + @"\" + fileName + ".html";
                }
                else
                {//absolute path
                    tempFileName = fileName;
                }

                string publicTemplateFilePath = null;
                // A file already at the given path serves as its own template; otherwise
                // invoice.html under Templates/folderName/type in the application base directory
                // is used.
                if (!File.Exists(fileName))//if file is not exist
                {
                    publicTemplateFilePath = System.AppDomain.CurrentDomain.BaseDirectory + "Templates//" + folderName + "//" + type + "//invoice.html";
                }
                else
                {
                    publicTemplateFilePath = fileName;
                }
                invoiceGenerator.GenerateInvoice(publicTemplateFilePath, tempFileName, invoiceModel);
                CommonFunc.CopyTemplateFiles(tempFileName, @"Templates//" + folderName + "//" + type);
            }
            return tempFileName;
        }
    }
}
