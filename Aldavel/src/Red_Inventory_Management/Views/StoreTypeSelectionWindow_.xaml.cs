/*
 * Code-behind for the store type selection window, which creates its own view model without
 * injection and sets it as the DataContext.
 */
using System.Windows;
using Aldavel.ViewModel.Login;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for StoreTypeSelectionWindow.xaml
    /// </summary>
    public partial class StoreTypeSelectionWindow : Window
    {
        public StoreTypeSelectionWindow()
        {
            InitializeComponent();
            StoreTypeSelectionViewModel Pvm = new();
            // Gives the view model this window before binding so it can act on the window.
            Pvm.StoreTypeWindow = this;
            DataContext = Pvm;
        }


    }
}
