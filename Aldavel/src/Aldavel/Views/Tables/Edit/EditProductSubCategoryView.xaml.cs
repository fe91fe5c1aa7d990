/*
 * WPF user control code-behind for an editing screen; the constructor loads the XAML layout and
 * bindings and does nothing more.
 */
using System.Runtime.Intrinsics.X86;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using AutocompleteUserControlMVVM;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for EditProductSubCategoryView.xaml
    /// </summary>
    public partial class EditProductSubCategoryView : UserControl
    {
        public EditProductSubCategoryView()
        {
            InitializeComponent();
        }
    }
}
