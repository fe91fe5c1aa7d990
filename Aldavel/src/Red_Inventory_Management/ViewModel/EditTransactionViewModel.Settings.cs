/*
 * Settings part of the transaction editor. It opens the general setting window without blocking
 * the editor, and the print setting window as a modal dialog; after the dialog closes it reloads
 * the print visibility flags and clears the edited flag. It also reads string attributes from XML
 * setting nodes, using a default when a node or attribute is absent. Dispose and
 * ClearTransactionBody run the same unsubscribe sequence on every row, so removed rows no longer
 * call back into this view model.
 */
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using EntityLayer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Xaml.Behaviors;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using Red_Inventory_Management.Views;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml;
using UnitOfWorkDemo.Core;
using UnitOfWorkDemo.Core.Models;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using Aldavel.ViewModel;
using Aldavel.ViewModel.Tables.Edit;

namespace Red_Inventory_Management.ViewModel
{
    public partial class EditTransactionViewModel : EditTransactionBaseViewModel, INotifyDataErrorInfo, IDisposable
    {
        /// <summary>
        /// Finds the child element `name` under xnNodeSel and returns its `defaultAttributeName`
        /// attribute. It returns defaultValue when xnNodeSel is null, when the child is missing, or
        /// when the child lacks that attribute. For example, `&lt;Row value="X"/&gt;` queried with
        /// name "Row" and attribute "value" gives "X", and a Row without "value" gives the default.
        /// </summary>
        private string ReadeAttr(XmlNode xnNodeSel, string name, string defaultValue, string defaultAttributeName)
        {
            XmlNode xnRowEntry = xnNodeSel?.SelectSingleNode(name);

            if (xnRowEntry == null)
            {
                return defaultValue;
            }
            else
            {

                string defAtr = defaultValue;
                if (xnRowEntry.Attributes[defaultAttributeName] != null)
                    defAtr = xnRowEntry.Attributes[defaultAttributeName].Value;
                return defAtr;
            }


        }

        protected override bool OpenSetting(object parameter)
        {

            // Created as a new record with the transaction types and the injected services; the
            // null first argument means no existing item is passed in.
            SettingEditTransactionViewModel viewModel = new SettingEditTransactionViewModel(null, true, "Setting", _transactionTypes, _serviceProvider, _commonFuncDI, _manageTrasactionSetting);
            // EPVM_OnSave1 runs when the setting window saves, so this view model can react to
            // changed settings.
            viewModel.OnSave += EPVM_OnSave1;
            viewModel.WindowState = System.Windows.WindowState.Maximized;
            EditItemWindow frmProductItemEdit = new EditItemWindow()
            {
                DataContext = viewModel
            };
            CommonAldavel.TopMostWindow(frmProductItemEdit);
            // Show does not block, so this method returns true while the setting window is still
            // open.
            frmProductItemEdit.Show();
            return true;
        }

        protected override bool OpenPrintSetting(object parameter)
        {
            try
            {

                // ActivatorUtilities fills the remaining constructor parameters from
                // _serviceProvider; the extra arguments supply the new-record flag, the item name
                // and the transaction types.
                SettingPrintViewModel invSetVM = ActivatorUtilities.CreateInstance<SettingPrintViewModel>(_serviceProvider, true, "PrintSetting", _transactionTypes);
                invSetVM.WindowState = System.Windows.WindowState.Normal;
                EditItemWindow frmProductItemEdit = new EditItemWindow()
                {
                    DataContext = invSetVM
                };
                CommonAldavel.TopMostWindow(frmProductItemEdit);

                // ShowDialog blocks until the print setting window closes, so the reload below
                // sees whatever that window saved.
                frmProductItemEdit.ShowDialog();
                ReadVisibilityForPrint();//during edit time all setting will be reset to default
                // Marks the transaction as unedited after the reload, so the visibility changes do
                // not count as user edits.
                SetIsEditedValue(false);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Error in OpenPrintSetting : " + ex.Message);
                // Any failure while building or showing the window is logged and reported as false
                // rather than thrown.
                return false;
            }

        }

        /// <summary>
        /// Class-level log4net logger named after the declaring type; OpenPrintSetting's error path
        /// writes to it.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Runs only once: the _disposed flag turns later calls into no-ops. It detaches the
        /// collection handler and every per-row handler, then nulls the events this class exposes
        /// so that their subscribers are released.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            if (TransactionBody != null)
            {
                TransactionBody.CollectionChanged -= TransactionBody_CollectionChanged;
                // Loops over a ToList snapshot of the rows and removes each handler that was
                // attached to them.
                foreach (BindableTransactionBodyListEntity bindableList in TransactionBody.ToList())
                {
                    bindableList.PropertyChanged -= TransactionItem_PropertyChanged;
                    bindableList.GetLastPriceDlg -= BindableList_GetLastPriceDlg;
                    bindableList.OnSave -= BindableList_OnSave;
                    bindableList.OnDelete -= BindableList_OnDelete;
                    bindableList.OnMoveToNextRow -= BindableList_OnMoveToNextRow;
                    bindableList.OnUpdateQuantity -= BindableList_OnUpdateQuantity;
                    bindableList.OnUpdatePrice -= BindableList_OnUpdatePrice;
                    //only quantity update 
                    bindableList.OnUpdateOnlyQuantity -= BindableList_OnUpdateOnlyQuantity;

                }
            }
            // Setting the events to null drops every subscriber at once, not just one handler.
            OnChangeGSTNonGST = null;
            ErrorsChanged = null;

            // let garbage collecter handle rest .

        }

        /// <summary>
        /// Empties TransactionBody so that a different set of rows can be loaded. Each row's
        /// handlers are detached first, so a cleared row that is still referenced elsewhere cannot
        /// raise save, delete, price or quantity callbacks here. It does nothing when
        /// TransactionBody is null.
        /// </summary>
        private void ClearTransactionBody()
        {
            if (TransactionBody == null)
                return;
            // remove existing item and then add selected one . 
            foreach (BindableTransactionBodyListEntity bindableList in TransactionBody.ToList())
            {
                bindableList.PropertyChanged -= TransactionItem_PropertyChanged;
                bindableList.GetLastPriceDlg -= BindableList_GetLastPriceDlg;
                bindableList.OnSave -= BindableList_OnSave;
                bindableList.OnDelete -= BindableList_OnDelete;
                bindableList.OnMoveToNextRow -= BindableList_OnMoveToNextRow;
                bindableList.OnUpdateQuantity -= BindableList_OnUpdateQuantity;
                bindableList.OnUpdatePrice -= BindableList_OnUpdatePrice;
                //only quantity update 
                bindableList.OnUpdateOnlyQuantity -= BindableList_OnUpdateOnlyQuantity;
            }
            TransactionBody.Clear();
        }

        /// <summary>
        /// Callback signature that carries a single bool flag.
        /// </summary>
        public delegate void dlgChangeGSTNonGST(bool isVal);
    }
}
