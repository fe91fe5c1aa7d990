/*
 * View model for the barcode settings window. It holds page and label margins as text, plus
 * show/hide options for binding. The constructor keeps the result of cloning the incoming barcode
 * entity, reads the settings file and hides SettingVisibility. Save makes sure the settings XML
 * has a PartnerEdit node, writes the file, and then closes the window, which makes
 * SettingVisibility visible again.
 */
using BusinessLayer.Interface;
using Common;
using CommonLib;
using Red_Inventory_Management.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Xml;
using UnitOfWorkDemo.Core.Models;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using Aldavel.Model;
using Aldavel.Service;
using Aldavel.ViewModel;
using Point = System.Drawing.Point;

namespace Red_Inventory_Management.ViewModel
{
     class SettingEditBarcodeViewModel : EditItemModel<EntityLayer.TableEntity.BarcodeEntity>
    {

        private ICommonFuncDI _commonFuncDI;

        /// <summary>
        /// Holds the object returned by _commonFuncDI.Clone for the incoming item, set once in the
        /// constructor.
        /// </summary>
        private EntityLayer.TableEntity.BarcodeEntity _partnerEntity;


        public List<bool> bools = new List<bool>() { true, false };


        /// <summary>
        /// Margins are bound as strings and start empty; nothing here parses or checks them.
        /// </summary>
        private String _pageTopMargin = "";

        public String PageTopMargin
        {
            get { return _pageTopMargin; }
            set { SetProperty(ref _pageTopMargin, value); }
        }

        private String _pageLeftMargin = "";

        public String PageLeftMargin
        {
            get { return _pageLeftMargin; }
            set { SetProperty(ref _pageLeftMargin, value); }
        }

        private String _labelRightMargin = "";

        public String LabelRightMargin
        {
            get { return _labelRightMargin; }
            set { SetProperty(ref _labelRightMargin, value); }
        }

        private String _labelBottomMargin = "";

        public String LabelBottomMargin
        {
            get { return _labelBottomMargin; }
            set { SetProperty(ref _labelBottomMargin, value); }
        }


        
        /// <summary>
        /// Show/Hide display pairs that map to true/false for bound combo boxes.
        /// </summary>
        public List<CustomList<string, bool>> _customListShowHide = new List<CustomList<string, bool>>() { new CustomList<string, bool>("Show", true), new CustomList<string, bool>("Hide", false) };

        public List<CustomList<string, bool>> CustomListShowHide
        {
            get { return _customListShowHide; }
            set { SetProperty(ref _customListShowHide, value); }
        }


        /// <summary>
        /// The base receives the original item; _commonFuncDI must be assigned first because Clone
        /// and ReadVisibility both use it.
        /// </summary>
        public SettingEditBarcodeViewModel(EntityLayer.TableEntity.BarcodeEntity item, bool newRecord, string itemName, ICommonFuncDI commonFuncDI) : base(item, newRecord, itemName,null,null)
        {
            _commonFuncDI = commonFuncDI;
            // need to copy information about item
            _partnerEntity = (EntityLayer.TableEntity.BarcodeEntity)_commonFuncDI.Clone(item);
            ReadVisibility();
            // The constructor hides SettingVisibility and CloseFinally makes it visible again.
            SettingVisibility= System.Windows.Visibility.Hidden;

            HasMinimizeButton = false;
        }

        public List<bool> Bools
        {
            get { return bools; }
            set
            {
                SetProperty(ref bools, value);
            }
        }

        private void ReadVisibility()
        {
            string filePath = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
            if (!File.Exists(filePath))
                return;
            XmlDocument xdDoc = new XmlDocument();
            xdDoc.Load(filePath);


            XmlNode xnPartnerEdit = xdDoc.SelectSingleNode("//PartnerEdit");

        }

      

        private bool ReadeAttr(XmlNode xnPartnerEdit, string name)
        {
            XmlNode xnRowEntry = xnPartnerEdit?.SelectSingleNode(name);

            if (xnRowEntry == null)
            {
                return true;
            }
            else
            {
                return Convert.ToBoolean( xnRowEntry.Attributes["visibility"].Value);
            }


        }

        /// <summary>
        /// Loads the settings file, or starts from an empty Document root when it does not exist,
        /// adds a PartnerEdit element under the root if none is found anywhere in the document, and
        /// saves back to the same path.
        /// </summary>
        private void SetVisibility()
        {
            
            string filePath = CommonInfo.SystemFilePath + "//" + _commonFuncDI.GetSettingFileName(CommonInfo.StoreType);
          
            
            XmlDocument xdDoc = null;
            xdDoc = new XmlDocument();
            if (!File.Exists(filePath))
            {
                xdDoc.LoadXml("<Document></Document>");
            }
            else
                xdDoc.Load(filePath);



            XmlNode xnRowEntry = xdDoc.SelectSingleNode("//PartnerEdit");
            if (xnRowEntry == null)
            {
                xnRowEntry = xdDoc.CreateElement("PartnerEdit");
                xdDoc.DocumentElement.AppendChild(xnRowEntry);
            }

            xdDoc.Save(filePath);
        }
        private void SetAttributeValue(XmlDocument xdDoc, XmlNode xnPartnerEdit, string nodeName, string attributeValue)
        {
            XmlNode xnRowEntry = xdDoc.SelectSingleNode("//" + nodeName);
            if (xnRowEntry == null)
            {
                xnRowEntry = xdDoc.CreateElement(nodeName);
                xnPartnerEdit.AppendChild(xnRowEntry);
            }

            ((XmlElement)xnRowEntry).SetAttribute("visibility", attributeValue);
        }


        /// <summary>
        /// Shows the passed window as a topmost modal dialog; with no parameter it only returns
        /// true.
        /// </summary>
        protected override bool OpenSetting(object parameter)
        {
            if (parameter != null)
            {
                Window window = (Window)parameter;

                CommonAldavel.TopMostWindow(window);
                window.ShowDialog();
            }
            return true;
        }
        /// <summary>
        /// Writes the settings file before closing, so a failed write leaves the window open.
        /// </summary>
        protected override bool Save(object parameter)
        {
            SetVisibility();

            Close(parameter);

            return true;
        }

        protected override bool Close(object parameter)
        {
            return CloseFinally(parameter);
        }

        /// <summary>
        /// If a Window is passed it is closed; otherwise CloseWindowFlag is set for the view to
        /// close itself. In both cases SettingVisibility is made visible again.
        /// </summary>
        private bool CloseFinally(object parameter)
        {
            SettingVisibility = System.Windows.Visibility.Visible;
            if (parameter != null)
            {
                Window window = (Window)parameter;
                window.Close();
            }
            else
                CloseWindowFlag = true;//24/12/2021 SaleSetting Window not working Proper
            return true;
        }

        /// <summary>
        /// Class-level log4net logger named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
