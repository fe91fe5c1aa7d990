/*
 * WPF code-behind for a transaction summary editing control; creating it loads the XAML layout and
 * bindings, and no other logic is defined here.
 */
using System.Runtime.Intrinsics.X86;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using AutocompleteUserControlMVVM;
using System.Windows.Threading;
using Autofac.Features.ResolveAnything;
using Autofac;
using System.Windows.Markup;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for EditTransactionSummaryView.xaml
    /// </summary>
    public partial class EditTransactionSummaryView : UserControl
    {
        public EditTransactionSummaryView()
        {
            InitializeComponent();
        }
    }
}
