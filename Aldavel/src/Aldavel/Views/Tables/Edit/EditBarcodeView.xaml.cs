/*
 * Creates a WPF editing control from its XAML; the constructor holds no logic beyond loading that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using AutocompleteUserControlMVVM;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for EditBarcodeView.xaml
    /// </summary>
    public partial class EditBarcodeView : UserControl
    {
        public EditBarcodeView()
        {
            InitializeComponent();
        }
    }
}
