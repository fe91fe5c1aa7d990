/*
 * Code-behind for a WPF transaction editing control; the constructor only loads its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using AutocompleteUserControlMVVM;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for EditTransactionMandiView.xaml
    /// </summary>
    public partial class EditTransactionMandiView : UserControl
    {
        public EditTransactionMandiView()
        {
            InitializeComponent();
        }
    }
}
