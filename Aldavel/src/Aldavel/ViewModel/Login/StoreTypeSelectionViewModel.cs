/*
 * Backs a store type selection dialog. It lists one description text per member of the StoreTypes
 * enum and binds the chosen text to SelStoreType. The OK and Cancel commands close the dialog with
 * a DialogResult of true or false. A static helper writes a StoreType value into the appSettings
 * of up to two config files.
 */
using CommonLib;
using Red_Inventory_Management.Model;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Common;

namespace Aldavel.ViewModel.Login
{
    public class StoreTypeSelectionViewModel : BindableBase
    {
        #region Private member fields

        private List<string> _storeTypes;
        private string _selStoreType;
        private ICommand _click_CancelCommand;
        private ICommand _click_OkCommand;

        public StoreTypeSelectionViewModel()
        {
            // Each enum name is parsed back to its value so the list shows the member's
            // description text rather than its name.
            var enumKeys = System.Enum.GetNames(typeof(CommonInfo.StoreTypes));
            StoreTypes = new List<string>();
            foreach (var enumKey in enumKeys)
            {
                var storeType = (CommonInfo.StoreTypes)System.Enum.Parse(typeof(CommonInfo.StoreTypes), enumKey);
                StoreTypes.Add((CommonFunc.GetEnumDescription(storeType)));
            }
        }
        #endregion

        #region Public properties
        public Window StoreTypeWindow { get; set; }

        public List<string> StoreTypes
        {
            get
            {
                return _storeTypes;
            }
            set
            {
                SetProperty(ref _storeTypes, value);
            }
        }

        public string SelStoreType
        {
            get
            {
                return _selStoreType;
            }
            set
            {
                SetProperty(ref _selStoreType, value);
            }
        }


        /// <summary>
        /// Writes the value to Aldavel.dll.config in the application base folder and to an
        /// App.config higher up the folder tree, but only to the files that exist.
        /// </summary>
        [System.Obsolete("This is deprecated, use SetSetting from CommonFunc")]
        private static void SetSetting(string key, string value)
        {
            var company1ExePath = System.AppDomain.CurrentDomain.BaseDirectory + "Aldavel.dll.config";
            // If the base directory ends with a separator, the first GetDirectoryName only strips
            // it. For example, "C:\a\b\c\d\e\" gives "C:\a\b\c\d\e", then "C:\a\b\c\d", "C:\a\b\c"
            // and finally "C:\a\b", so the target is "C:\a\b\App.config".
            var company2ExePath = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(System.AppDomain.CurrentDomain.BaseDirectory)))) + "\\App.config";
            if (File.Exists(company1ExePath))
            {
                ChangeInCofing(value, company1ExePath);
            }

            if (File.Exists(company2ExePath))
            {
                ChangeInCofing(value, company2ExePath);
            }
        }

        /// <summary>
        /// Sets the value attribute of the appSettings add element whose key is StoreType, then
        /// saves the file. The element must exist, since a missing node makes SelectSingleNode
        /// return null and the assignment throw.
        /// </summary>
        private static void ChangeInCofing(string value, string appconfigPath)
        {
            XmlDocument appconfig = new XmlDocument();
            appconfig.Load(appconfigPath);
            appconfig.SelectSingleNode("//appSettings/add[@key='StoreType']").Attributes["value"].Value = value;
            appconfig.Save(appconfigPath);
        }

        /// <summary>
        /// Both commands are created on first access and then reused.
        /// </summary>
        public ICommand Click_CancelCommand
        {
            get
            {
                if (_click_CancelCommand == null)
                {
                    _click_CancelCommand = new RelayCommand(Cancel);
                }

                return _click_CancelCommand;
            }
            set
            {
                SetProperty(ref _click_CancelCommand, value);
            }
        }

        public ICommand Click_OkCommand
        {
            get
            {
                if (_click_OkCommand == null)
                {
                    _click_OkCommand = new RelayCommand(Ok);
                }

                return _click_OkCommand;
            }
            set
            {
                SetProperty(ref _click_OkCommand, value);
            }
        }
        #endregion

        #region Private functions

        /// <summary>
        /// StoreTypeWindow must be set and shown with ShowDialog, because setting DialogResult on a
        /// window not shown as a dialog throws. Setting it also closes the dialog.
        /// </summary>
        private void Cancel(object parameter)
        {
            StoreTypeWindow.DialogResult = false;
            StoreTypeWindow.Close();
        }

        /// <summary>
        /// A true result tells the caller of ShowDialog that the user confirmed.
        /// </summary>
        private void Ok(object parameter)
        {
            StoreTypeWindow.DialogResult = true;
            StoreTypeWindow.Close();
        }

        #endregion
    }
}
