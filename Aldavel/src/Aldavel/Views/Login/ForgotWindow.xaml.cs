/*
 * Builds the forgot-password window and sets its DataContext to a view model created through
 * dependency injection, so the XAML bindings resolve against that model.
 */
using System;
using System.Windows;
using BusinessLayer;
using GoogleDriveHelper;
using Microsoft.Extensions.DependencyInjection;
using Aldavel.ViewModel.Login;

namespace Aldavel.Views.Login
{
    /// <summary>
    /// Interaction logic for ForgotWindow.xaml
    /// </summary>
    public partial class ForgotWindow : Window
    {
        public ForgotWindow(
            IManageLogin manageLogin,
            IServiceProvider serviceProvider
            )
        {
            InitializeComponent();
            // ActivatorUtilities builds the view model even if it is not registered, taking each
            // constructor argument from the service provider.
            var viewModel = ActivatorUtilities.CreateInstance<ForgotViewModel>(serviceProvider);
            DataContext = viewModel;
        }
    }
}
