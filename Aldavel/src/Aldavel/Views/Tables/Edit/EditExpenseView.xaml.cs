/*
 * Code-behind for a WPF editing control whose constructor only loads the visual tree and bindings
 * defined in its XAML.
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
    /// Interaction logic for EditExpenseView.xaml
    /// </summary>
    public partial class EditExpenseView : UserControl
    {
        public EditExpenseView()
        {
            InitializeComponent();
        }
    }
}
