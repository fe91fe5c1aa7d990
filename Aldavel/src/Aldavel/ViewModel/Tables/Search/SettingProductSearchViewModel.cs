/*
 * Edits three visibility switches of the product search view and stores them in an XML settings
 * file chosen by store type. The constructor loads the current values from that file; when the
 * file does not exist, the properties keep false. Save writes the values back and then closes the
 * window. Reading and writing both find the same element, named through GetNodeName for
 * ProductsSearchView, and both use the attributes ShowRemainingQuantity, ShowProductCategory and
 * ShowProductSubcategory.
 */
using CommonLib;
using Red_Inventory_Management.Model;
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using System.IO;
using Aldavel.Model;

namespace Aldavel.ViewModel.Tables.Search
{
    internal class SettingProductSearchViewModel : EditItemModel<Search.BatchNumberSearchViewModel>
    {
        private ICommonFuncDI _commonFuncDI;

        public SettingProductSearchViewModel(ICommonFuncDI commonFuncDI) : base(commonFuncDI)
        {
            _commonFuncDI = new CommonLib.CommonFuncDI();
            
            ReadVisibility();

            HasMinimizeButton = false;
        }

        private CommonLib.TransactionType _transactionType;
        private bool _showRemainingQuantity;
        private bool _showProductCategory;
        private bool _showProductSubcategory;

        /// <summary>
        /// Option lists for bindings. Each one pairs a label with the bool it stands for: Show or
        /// Yes maps to true, and Hide or No maps to false.
        /// </summary>
        public List<CustomList<string, bool>> _customListShowHide = new List<CustomList<string, bool>>()
            {
                new CustomList<string, bool>("Show", true) { },
                new CustomList<string, bool>("Hide", false) { }
            };

        public List<CustomList<string, bool>> _customListYesNo = new List<CustomList<string, bool>>()
            {
                new CustomList<string, bool>("Yes", true) { },
                new CustomList<string, bool>("No", false) { }
            };
        public List<bool> bools = new List<bool>
        {
            true, false
        };

        public List<CustomList<string, bool>> CustomListShowHide
        {
            get { return _customListShowHide; }
            set { SetProperty(ref _customListShowHide, value); }
        }

        public List<CustomList<string, bool>> CustomListYesNo
        {
            get { return _customListYesNo; }
            set { SetProperty(ref _customListYesNo, value); }
        }

        public List<bool> Bools
        {
            get { return bools; }
            set { SetProperty(ref bools, value); }
        }

        private void ReadVisibility()
        {
            string fileFullName = $@"{Common.CommonInfo.SystemFilePath}//{_commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType)}";
            if(!File.Exists(fileFullName))
            {
                return;
            }
            XmlDocument xml = new XmlDocument();
            xml.Load(fileFullName);
            string nodeName = _commonFuncDI.GetNodeName(null, false, "ProductsSearchView");
            XmlNode node = xml.SelectSingleNode("//" + nodeName);

            ShowRemainingQuantity = _commonFuncDI.ReadeAttr(node, "ShowRemainingQuantity", true);
            ShowProductCategory = _commonFuncDI.ReadeAttr(node, "ShowProductCategory", false);
            ShowProductSubcategory = _commonFuncDI.ReadeAttr(node, "ShowProductSubcategory", false);
        }

        public bool ShowRemainingQuantity
        {
            get { return _showRemainingQuantity; }
            set { SetProperty(ref _showRemainingQuantity, value); }
        }

        public bool ShowProductCategory
        {
            get { return _showProductCategory; }
            set { SetProperty(ref _showProductCategory, value); }
        }

        public bool ShowProductSubcategory
        {
            get { return _showProductSubcategory; }
            set { SetProperty(ref _showProductSubcategory, value); }
        }

        /// <summary>
        /// Loads the existing settings file, or starts a new document with a Document root when the
        /// file is absent, so DocumentElement exists for the append below.
        /// </summary>
        private void SetVisibility()
        {
            string fileFullName = $@"{Common.CommonInfo.SystemFilePath}//{_commonFuncDI.GetSettingFileName(Common.CommonInfo.StoreType)}";
            XmlDocument xml = null;
            xml = new XmlDocument();
            if (!File.Exists(fileFullName))
            {
                //When creating new company, there is no file at first so have to create it.
                xml.LoadXml(@"<Document></Document>");
            }
            else
            {
                xml.Load(fileFullName);
            }

            string nodeName = _commonFuncDI.GetNodeName(null, false, "ProductsSearchView");
            XmlNode node = xml.SelectSingleNode("//" + nodeName); ;
            // Creates the element and appends it under the root when it is absent, so the first
            // save adds it.
            if (node == null)
            {
                node = xml.CreateElement(nodeName);
                xml.DocumentElement.AppendChild(node);
            }

            // Writes the current backing-field values as bool.ToString(), which gives True or
            // False.
            _commonFuncDI.SetAttributeValue(xml, node, "ShowRemainingQuantity", _showRemainingQuantity.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xml, node, "ShowProductCategory", _showProductCategory.ToString(), "visibility");
            _commonFuncDI.SetAttributeValue(xml, node, "ShowProductSubcategory", _showProductSubcategory.ToString(), "visibility");


            // Writes the whole document back, so other sections loaded from the file are kept.
            xml.Save(fileFullName);
        }

        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        /// <summary>
        /// Closes the passed window, or sets CloseWindowFlag when there is no parameter, and always
        /// reports success.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            if (parameter != null)
            {
                var win = parameter as Window;
                win.Close();
            }
            else
                CloseWindowFlag = true;

            return true;
        }

        /// <summary>
        /// Writes the settings before closing. If writing throws, the exception leaves before
        /// Close, so the window stays open.
        /// </summary>
        protected override bool Save(object parameter)
        {
            SetVisibility();
            Close(parameter);
            return true;
        }

        protected override bool OpenSetting(object parameter)
        {
            return true;
        }
    }
}
