/*
 * Edits a barcode label record for one product and prints it as a PDF. The constructor keeps the
 * injected services, lists the subfolders of the barcode template folder as label dimensions, and
 * looks up the product name for an existing record. OpenCommand shows a product search dialog and
 * copies the chosen product's id, size, MRP and name into the item through FillInfo. Print writes
 * the chosen dimension into the page and label sizes, saves, renders HTML from the template,
 * converts it to PDF with headless Chrome and opens the result. Save handles new records,
 * modifications and copies made with the "CreateCopy" parameter.
 */
#region Using directive

using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.Views.Tables.Edit;

#endregion Using directive

namespace Red_Inventory_Management.ViewModel
{
    internal class EditBarcodeViewModel : EditItemModel<BarcodeEntity>
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public EditBarcodeViewModel(BarcodeEntity item,
            bool newRecord, string itemName, ICommonFuncDI commonFuncDI,
             IManageProducts manageProducts,
                      IManagePartners managePartners,
                        IManageCompanyInformation manageCompanyInformation,
                        IManageTransactions manageTransactions,
            System.IServiceProvider serviceProvider)
            : base(item, newRecord, itemName)
        {
            // Default count of labels that Print passes to GetHtml.
            this.NumberOfBarcodeToGenerate = 4;

            _commonFuncDI = commonFuncDI;
            _manageProducts = manageProducts;
            _managePartners = managePartners;
            _manageCompanyInformation = manageCompanyInformation;
            _manageTransactions = manageTransactions;

            _serviceProvider = serviceProvider;

            // Each subfolder name is offered as a dimension, and Print later splits it on 'x', so
            // the names must read like "50x25". The folder must exist under the application's base
            // directory, or GetDirectories throws and the view model is not built.
            DirectoryInfo dinfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory+"Templates//"+folderName);
            DirectoryInfo[] Dirs = dinfo.GetDirectories();
            var dymensionList = new List<string>();
            foreach (DirectoryInfo dir in Dirs)
            {
                dymensionList.Add(dir.Name);
            }
            DimenstionsClc = dymensionList;

            // Only an existing record has an Id at this point. Looking up its product name expects
            // at least one product row for ProductId.
            if (!string.IsNullOrEmpty(this.Item.Id))
            {
                List<ProductListEntity> productEntityList = _manageProducts.GetProductById(this.Item.ProductId);
                this.ProductName = productEntityList.FirstOrDefault().Name;
            }

            _managePartners = managePartners;
            _manageCompanyInformation = manageCompanyInformation;
        }

        public string SelectedDimension
        {
            get { return _selectedDimension; }
            set { SetProperty(ref _selectedDimension, value); }
        }
        private string _selectedDimension;

        public string ProductName
        {
            get { return _productName; }
            set { SetProperty(ref _productName, value); }
        }
        private string _productName;

        public ICommand OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    // The predicate accepts every parameter, so the command is always enabled.
                    _openCommand = new RelayCommand(new Action<object>(this.OpenProdcutList),
                        new Predicate<object>(s => true));
                }

                return _openCommand;
            }
        }
      
        private void OpenProdcutList(Object param)
        {
          
            Aldavel.ViewModel.Tables.Search.ProductsSearchViewModel productsSearchViewModel = null;


            String productName = null;
            // ActivatorUtilities builds the search view model and resolves its constructor
            // arguments from the service provider.
            productsSearchViewModel = ActivatorUtilities.CreateInstance<Aldavel.ViewModel.Tables.Search.ProductsSearchViewModel>(_serviceProvider);

            SearchableItemWindow window = new SearchableItemWindow
            {
                DataContext = productsSearchViewModel
            };

            Aldavel.ViewModel.CommonAldavel.TopMostWindow(window);

            var newResult = window?.ShowDialog();

            // A multi-selection is taken only when the dialog returned true, and then only its
            // first product. Without one, a single SelectedItem is taken whatever the dialog
            // returned, and SelectedProductId is preferred over the item's own ProductId. If a
            // multi-selection exists but the dialog did not return true, neither branch runs.
            if (productsSearchViewModel?.SelectedItems?.Count > 0)
            {
                if (newResult ?? false)
                {
                    this.Item.ProductId = productsSearchViewModel.SelectedItems.FirstOrDefault().ProductId;


                    productName = productsSearchViewModel.SelectedItems.FirstOrDefault().Name;
                    FillInfo(this.Item.ProductId);
                }
            }
            else if (productsSearchViewModel.SelectedItem != null)
            {
                string productId = !string.IsNullOrEmpty(productsSearchViewModel.SelectedProductId) ? productsSearchViewModel.SelectedProductId : productsSearchViewModel.SelectedItem?.ProductId;
                this.Item.ProductId = productId;
                productName = productsSearchViewModel.SelectedItem.Name;
                FillInfo(this.Item.ProductId);
            }
            // When nothing was taken, productName is still null, so the displayed name is cleared.
            this.ProductName = productName;
        }

        private void FillInfo( string id)
        {
            // Copies the size, the MRP as text and the name from the first row for the id. Save
            // rejects a blank Name, and this is where the product's name reaches the item.
            List<ProductListEntity> productEntityList = _manageProducts.GetProductById(id);
            this.Item.Size = productEntityList.FirstOrDefault().SizeName;
            this.Item.MRP = productEntityList.FirstOrDefault().MRP.ToString();
            this.Item.Name = productEntityList.FirstOrDefault().Name;
        }

        public List<string> DimenstionsClc
        {
            get { return _dimenstionsClc; }
            set { SetProperty(ref _dimenstionsClc, value); }
        }
        private List<string> _dimenstionsClc;

        private ICommand _openCommand;

        protected override void Print(object param)
        {

            Aldavel.Service.UiServices.SetBusyState();
            // The size chosen ("50x25": width x height in mm) gives the label its sizes; the sheet
            // is a roll one label wide and one label high a page, with no margins.
            string[] size = this._selectedDimension.Split('x');
            // A dimension without an 'x' leaves size with one element, so reading size[1] throws.
            this.Item.LabelWidth = this.Item.PageWidth = size[0];
            this.Item.LabelHeight = this.Item.PageHeight = size[1];
            this.Item.NumberOfColumns = "1";
            this.Item.PageTopMargin = this.Item.PageLeftMargin = this.Item.LabelRightMargin = this.Item.LabelBottomMargin = "0";
            // The empty-string parameter is not "CreateCopy", so the record is inserted or
            // modified with the sizes just set before labels are generated from it.
            Save("");

            Aldavel.ViewModel.GenerateBarcodeHtml generateHtml = new Aldavel.ViewModel.GenerateBarcodeHtml(this._commonFuncDI, this._manageProducts);
            // GetHtml returns the path of the generated HTML. The PDF is written beside it under
            // the same name, so "labels.html" becomes "labels.pdf".
            string htmlPath = generateHtml.GetHtml(folderName, this._selectedDimension, this.Item, this._numberOfBarcodeToGenerate, true);

            Html2Pdf.HtmlToPDFUsingChromeHeadLess html2Pdf = new Html2Pdf.HtmlToPDFUsingChromeHeadLess();

            String newName = Path.ChangeExtension(htmlPath, ".pdf");

            html2Pdf.ConvertHtmlToPDF(htmlPath, newName);
          generateHtml.OpenFile(newName);
        }

        public int NumberOfBarcodeToGenerate
        {
            get { return _numberOfBarcodeToGenerate; }
            set { SetProperty(ref _numberOfBarcodeToGenerate, value); }
        }
        private int _numberOfBarcodeToGenerate;

        protected override bool Close(object parameter)
        {
            // Closes without asking for confirmation, unlike screens that track pending edits.
            return CloseFinally(parameter);
        }

        private bool CloseFinally(object parameter)
        {
            // A non-null parameter is cast to Window, so it must be the window itself. Null sets
            // CloseWindowFlag for the view instead.
            if (parameter != null)
            {
                ((Window)parameter).Close();
            }
            else
            {
                this.CloseWindowFlag = true;
            }
            return true;
        }

        protected override bool OpenSetting(object parameter)
        {
            return true;
        }

        private void ReadVisibility()
        {
            // Builds the settings path from the system file path and the file name chosen for the
            // store type. When that file is missing there is nothing to read, so the method
            // returns.
            string settiingFilePath = (Common.CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType));
            if (!File.Exists(settiingFilePath))
            {
                return;
            }
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.Load(settiingFilePath);
            System.Xml.XmlNode xmlNode;
            xmlNode = xmlDocument.SelectSingleNode("//Transactiondit");
            _commonFuncDI.ReadeAttrAsStr(xmlNode, "PageWidth", "value", "10");
        }

        protected override bool Save(object parameter)
        {
            log.Debug("Save " + this.ItemName);
            bool copy = false;
            // "CreateCopy" turns the current item into a new record. NewRecord is forced on and
            // the Id cleared, so the insert below gives the copy a fresh GUID.
            if (parameter != null && parameter.ToString() == "CreateCopy")
            {
                NewRecord = true;
                this.Item.Id = null;
                copy = true;
            }
            if (string.IsNullOrEmpty(Item.Name))
            {
                // The error title says New or Edit according to NewRecord, which a copy has
                // already switched to New.
                NotificationProvider.Error((NewRecord ? "New" : "Edit") + " barcode error", "Barcode name can't be blank.");
                return false;
            }

            bool result = false;
            if (NewRecord)
            {
                // The creation time comes from the local clock, and the creator is recorded as the
                // machine name.
                this.Item.Id = Guid.NewGuid().ToString();
                this.Item.CreatedTime = DateTime.Now;
                this.Item.CreatedBy = System.Environment.MachineName;


                result = BusinessLayer.ManageBarcodes.NewBarcode(this.Item);
                // After a plain insert, the screen switches to edit mode so that a second Save or
                // Print modifies the same row instead of adding a duplicate. A copy switches
                // as well once its insert succeeds.
                if (!copy || result)
                {
                    NewRecord = false;
                }
            }
            else
            {
                result = BusinessLayer.ManageBarcodes.ModifyBarcode(this.Item);
            }

            // A failure from either call is reported here and also returned to the caller.
            if (!result)
            {
                NotificationProvider.Error(Common.CommonInfo.Caption, "Some issue in saving barcode.");
            }

            return result;
        }

        private ICommonFuncDI _commonFuncDI;

        private IManageProducts _manageProducts;
        private IManagePartners _managePartners;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageTransactions _manageTransactions;
        private System.IServiceProvider _serviceProvider;
        /// <summary>
        /// Template folder name, used to list dimensions in the constructor and passed to GetHtml
        /// together with the chosen dimension.
        /// </summary>
        string folderName = "BarcodeTemplates";
    }
}
