/*
 * Renders barcode labels to an HTML file in the temp folder and opens files in a browser. GetHtml
 * can first delete the temp folder, then makes a unique file name and calls GenerateInvoice.
 * GenerateInvoice fills a BarcodesModel, renders it through an HTML template into the temp folder,
 * copies the template's other files beside it, and returns the output path. OpenFile then shows
 * that path, trying ChromeLauncher first and the shell second.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using NetBarcode;
using SixLabors.ImageSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Aldavel.Model.ViewModelBase;
using Aldavel.ViewModel.Lists;

namespace Aldavel.ViewModel
{
    public class GenerateBarcodeHtml
    {
        private ICommonFuncDI _commonFuncDI;
        private IManageProducts _manageProducts;
        public GenerateBarcodeHtml(ICommonFuncDI commonFuncDI, IManageProducts manageProducts)
        {
            _commonFuncDI = commonFuncDI;
            _manageProducts = manageProducts;
        }

        /// <summary>
        /// Returns the full path of the generated HTML file. The name is built from the date, the
        /// long time and the tick count, e.g. "2024-01-0510:30:15 AM638..." becomes
        /// "2024-01-05103015AM638..." once colons and spaces are removed. The tick count is what
        /// keeps two calls in the same second apart.
        /// </summary>
        public string GetHtml(string folderName, string type, BarcodeEntity barcodeEntity, int numberOfBarCodes, bool isCleareTemp = true)
        {
            //Get unique Id for filename
            string fileName = DateTime.Now.ToString("yyyy-MM-dd") + DateTime.Now.ToLongTimeString() + DateTime.Now.Ticks;

            // Deletes the whole temp folder and everything in it before the new file is written,
            // so earlier output is lost unless isCleareTemp is false.
            if (isCleareTemp)
            {
                string tempPath = _commonFuncDI.GetTempPath();
                ClearDirectory(tempPath);
            }

            //Removing filename invalid characters
            fileName = fileName.Replace(":", "").Replace(" ", "");
            return GenerateInvoice(fileName, barcodeEntity, folderName, type, numberOfBarCodes);
        }

        public void OpenFile(string filePath)
        {
            bool isOpenBrowser = false;
            if (!filePath.StartsWith("https"))
            {
                isOpenBrowser = ChromeLauncher.OpenLink("file:///" + filePath);
            }
            else
                isOpenBrowser = ChromeLauncher.OpenLink(filePath);

            if (!isOpenBrowser)
            {
                Process p = new Process();
                try
                {
                    // set startinfo settings once
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.FileName = filePath;
                    p.Start();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        #region Generate Invoice

        /// <summary>
        /// The template is read from Templates/folderName/type/invoice.html under the application
        /// base folder. The result is written to the temp folder as fileName.html. The same
        /// Templates/folderName/type folder is then copied next to it, so relative references in
        /// the HTML resolve.
        /// </summary>
        private string GenerateInvoice(string fileName, BarcodeEntity barcodeEntity, string folderName = "InvoiceTemplates", string type = "sample1", int numberOfBarCodes = 1)
        {
            //Generate Invoice
            GenericInvoiceGenerator ge = new GenericInvoiceGenerator();

            //Load data into model from invoice entity
            BarcodesModel dataModel = GetBarcodesModel(barcodeEntity, numberOfBarCodes);

            //Generating invoice name+guid+date+time.html
            string tempPath = _commonFuncDI.GetTempPath();
            //Generate filePath 
            tempPath = tempPath + "\\" + fileName + ".html";

            //Generating refrence to images path
            string templateImagesPath = AppDomain.CurrentDomain.BaseDirectory + "Templates//" + folderName + "//" + type + "//invoice.html";

            // BarcodesModel is the page model and BarcodeModel the per-label item type used when
            // the template is filled.
            ge.GenerateInvoice<BarcodesModel, BarcodeModel>(templateImagesPath, tempPath, dataModel);

            //Copy files from template to temp directory
            CommonFunc.CopyTemplateFiles(tempPath, "Templates//" + folderName + "//" + type);

            // This path is what GetHtml returns and what OpenFile can be given.
            return tempPath;
        }

        //Loading data into model from invoice entity
        private BarcodesModel GetBarcodesModel(BarcodeEntity barcodeEntity, int numberOfBarcodesToGenerate)
        {
            List<BarcodeModel> barcodes = new List<BarcodeModel>();
            //Generate barcode
            string barcodeImage = null;
            // A stored image takes precedence. Only when BarcodeImage is null is a barcode
            // generated, from the product's Code. If the product is not found or has no code, the
            // barcode encodes an empty string.
            if (barcodeEntity.BarcodeImage == null)
            {
                string keyText = string.Empty;
                ProductListEntity product = _manageProducts.GetProductById(barcodeEntity.ProductId).FirstOrDefault();
                if (product != null && !string.IsNullOrEmpty(product.Code))
                {
                    keyText = product.Code;
                }

                var b = new Barcode(keyText, true);
                // The generated image is encoded as PNG and then as base64, the same form as a
                // stored image, so the template always gets base64 text.
                barcodeImage = b.GetImage().ToBase64String(SixLabors.ImageSharp.Formats.Png.PngFormat.Instance);
            }
            else
                barcodeImage = Convert.ToBase64String(barcodeEntity.BarcodeImage);

            // Every copy shares the same image string and entity fields, so the page shows
            // numberOfBarcodesToGenerate identical labels. With zero or a negative count, Products
            // is empty.
            for (int i = 0; i < numberOfBarcodesToGenerate; i++)
            {
                BarcodeModel barcode = GetBarcode(barcodeEntity, barcodeImage);
                barcodes.Add(barcode);
            }

            // Page and label layout values are copied straight from the entity; no default or
            // check is applied here.
            BarcodesModel barcodesModel = new BarcodesModel
            {
                LabelWidth = barcodeEntity.LabelWidth,
                LabelHeight = barcodeEntity.LabelHeight,
                LabelBottomMargin = barcodeEntity.LabelBottomMargin,
                LabelRightMargin = barcodeEntity.LabelRightMargin,
                PageWidth = barcodeEntity.PageWidth,
                PageHeight = barcodeEntity.PageHeight,
                PageTopMargin = barcodeEntity.PageTopMargin,
                PageLeftMargin = barcodeEntity.PageLeftMargin,
                NumberOfColumns = barcodeEntity.NumberOfColumns,
                Products = barcodes
            };

            return barcodesModel;
        }

        /// <summary>
        /// BarcodeImagePath is filled with base64 image data, not a file path.
        /// </summary>
        private static BarcodeModel GetBarcode(BarcodeEntity barcodeEntity, string base64)
        {
            BarcodeModel barcode = new BarcodeModel
            {
                Size = barcodeEntity.Size,
                Name = barcodeEntity.Name,
                MRP = barcodeEntity.MRP,
                BarcodeImagePath = base64
            };
            return barcode;
        }

        /// <summary>
        /// Any exception, such as the folder not existing yet, is swallowed, so a failed clear
        /// never stops generation.
        /// </summary>
        private void ClearDirectory(string tempPath)
        {
            try
            {
                Directory.Delete(tempPath, true);
            }
            catch (Exception)
            {

            }
        }

        #endregion
    }
}
