/*
 * Code-behind for a window whose content and bindings are declared in XAML; the constructor only
 * loads that markup.
 */
using System.Windows;
using Red_Inventory_Management.Model;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for SearchableItemWindow.xaml
    /// </summary>
    public partial class SearchableItemWindow : Window
    {
        public SearchableItemWindow()
        {
            InitializeComponent();
        }
    }
}
