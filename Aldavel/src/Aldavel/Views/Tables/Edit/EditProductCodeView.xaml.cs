/*
 * Code-behind for a WPF editing control; building an instance only loads its XAML-defined layout,
 * and no other setup happens here.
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
    /// Interaction logic for EditProductCodeView.xaml
    /// </summary>
    public partial class EditProductCodeView : UserControl
    {
        public EditProductCodeView()
        {
            InitializeComponent();
        }
    }
}
