/*
 * Code-behind for a WPF editing control; creating it only loads the layout and bindings declared
 * in its XAML, with no extra logic here.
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
    /// Interaction logic for EditAlternateUnitView.xaml
    /// </summary>
    public partial class EditAlternateUnitView : UserControl
    {
        public EditAlternateUnitView()
        {
            InitializeComponent();
        }
    }
}
