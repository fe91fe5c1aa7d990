/*
 * Shared helpers for view models and windows. One static method sets up a dialog window and its
 * owner, one finds the open window bound to a given view model, and one decides from a transaction
 * type whether a total price is needed. Instances hold the company, product, partner and
 * common-function services handed to the constructor.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer.TableEntity;
using Red_Inventory_Management.ViewModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Aldavel.ViewModel.Lists;

namespace Aldavel.ViewModel
{
    public class CommonAldavel
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManagePartners _managePartner;
        private ICommonFuncDI _commonFuncDI;
        /// <summary>
        /// Keeps the four services passed in as they are; nothing in this class checks them for
        /// null.
        /// </summary>
        public CommonAldavel(IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManagePartners managePartner, ICommonFuncDI commonFuncDI)
        {
            _manageCompanyInformation = manageCompanyInformation;
            _manageProducts = manageProducts;
            _managePartner = managePartner;
            _commonFuncDI = commonFuncDI;
        }

        /// <summary>
        /// Makes the window fixed-size with a single border. When a parent is given, the parent
        /// becomes the WPF owner, so the window stays above it and minimizes with it. With no
        /// parent, the owner is left as it was.
        /// </summary>
        public static void TopMostWindow(Window window, Window parentWindow = null)
        {
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStyle = WindowStyle.SingleBorderWindow;
            if (parentWindow != null)
            {
                window.Owner = parentWindow;
            }
        }

        /// <summary>
        /// Returns the first open application window whose DataContext is this exact view model
        /// instance, or null if there is none. The cast to object makes the comparison by
        /// reference, not by any equality the view model defines. Application.Current.Windows must
        /// be read on the UI thread.
        /// </summary>
        public static Window GetWindowByViewModel<TViewModel>(TViewModel viewModel)
        {
            return Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == (object)viewModel);
        }

        /// <summary>
        /// Returns true only for the transaction types listed in the condition; every other type
        /// returns false.
        /// </summary>
        public static bool IsTotalPriceRequired(TransactionType transactionType)
        {
            if (transactionType == TransactionType.Purchase ||
                transactionType == TransactionType.PurchaseReturn ||
                transactionType == TransactionType.Purchase ||
                transactionType == TransactionType.DebitNote ||
                transactionType == TransactionType.PurchaseOrder)
            {
                return true;
            }
            return false;
        }
    }
}
