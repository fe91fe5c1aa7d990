/*
 * Builds the setup-connection window. It keeps the injected business managers and the service
 * provider, then creates its view model through the provider and makes that the window's data
 * context.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using BusinessLayer.Interface;
using BusinessLayer;
using Red_Inventory_Management.ViewModel;
using GSTRAPI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for SetupConnectionWindow.xaml
    /// </summary>
    public partial class SetupConnectionWindow : Window
    {
        private IManagePartners _managePartner;
        private IManageCompanyInformation _manageCompanyInformation;
        private IManageProducts _manageProducts;
        private IManageTransactions _manageTransactions;
        private IManageLogin _manageLogin;
        private readonly IServiceProvider _serviceProvider;
        public SetupConnectionWindow(IServiceProvider serviceProvider,IManagePartners managePartner, IManageCompanyInformation manageCompanyInformation, IManageProducts manageProducts, IManageTransactions manageTransactions, IManageLogin manageLogin)
        {
            InitializeComponent();
            FileConfigGst loadsettings = new FileConfigGst();
            _managePartner=managePartner;
            _manageCompanyInformation =manageCompanyInformation;
            _manageProducts =manageProducts;
            _manageTransactions =manageTransactions;
            _manageLogin=manageLogin;
            _serviceProvider = serviceProvider;
            // ActivatorUtilities fills the view model's constructor parameters from the service
            // provider, so SetupConnectionViewModel needs no registration of its own. Each of its
            // dependencies must still be resolvable, or construction throws.
            SetupConnectionViewModel setup_vm = ActivatorUtilities.CreateInstance<SetupConnectionViewModel>(_serviceProvider);
            // Bindings in the XAML resolve against this view model.
            this.DataContext = setup_vm;
            _manageLogin = manageLogin;
        }
    }
}
