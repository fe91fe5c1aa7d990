/*
 * WPF user control code-behind; the constructor builds the control from its XAML markup and sets
 * up nothing else.
 */
using System.Runtime.Intrinsics.X86;
using System.Windows;
using System.Windows.Controls;
using AutocompleteUserControlMVVM;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for EWayBillView.xaml
    /// </summary>
    public partial class EWayBillView : UserControl
    {
        public EWayBillView()
        {
            // Loads the markup and fills the named element fields, so it has to run before
            // anything uses them.
            InitializeComponent();
        }

        private void ClickSelectTextBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           
        }
    }
}
