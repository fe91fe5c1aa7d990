/*
 * WPF code-behind for an editing control; constructing it loads the XAML layout, and everything
 * else the control shows comes from that markup.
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
    /// Interaction logic for EditBatchNumberView.xaml
    /// </summary>
    public partial class EditBatchNumberView : UserControl
    {
        public EditBatchNumberView()
        {
            InitializeComponent();
        }
    }
}
