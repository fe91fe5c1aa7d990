/*
 * Code-behind for the renew window: the constructor builds a RenewViewModel through the
 * dependency-injection container, gives it a reference back to this window, and makes it the data
 * context that the XAML bindings read from.
 */
#region Namespaces

using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Red_Inventory_Management.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using UnitOfWorkDemo.Infrastructure.Repositories;
using QuaraLix;

#endregion

namespace PelbeTia.Views.Renew
{
    /// <summary>
    /// Interaction logic for Renew.xaml
    /// </summary>
    public partial class Renew : Window
    {
        #region Fields

        #endregion

        #region Constructors

        public Renew(IExpire expire, IInventoryKeyRepository inventoryKeyRepository, SheetDetail sheetDetail, IManageLogin manageLogin, IManagePartners managePartners, IManageTransactions manageTransactions, IManageProducts manageProducts, IManageCompanyInformation manageCompanyInformation, IFileConfig fileConfig, IServiceProvider serviceProvider)
        {
            InitializeComponent();
            // ActivatorUtilities resolves RenewViewModel's constructor arguments from
            // serviceProvider, so the view model itself need not be registered in the container.
            RenewViewModel viewModel = ActivatorUtilities.CreateInstance<RenewViewModel>(serviceProvider);
            viewModel.RenewWindow = this;
            DataContext = viewModel;
        }

        #endregion
        private void mobileTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
