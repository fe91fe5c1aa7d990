/*
 * Code-behind for a WPF help panel about transactions; the constructor only loads the panel's XAML
 * markup, which defines all its content.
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
using Aldavel.ViewModel.Tables;

namespace Aldavel.Views.Tables.Help
{
    /// <summary>
    /// Interaction logic for TransactionsHelpView.xaml
    /// </summary>
    public partial class TransactionsHelpView : UserControl
    {
        public TransactionsHelpView()
        {
            InitializeComponent();
        }
    }
}
