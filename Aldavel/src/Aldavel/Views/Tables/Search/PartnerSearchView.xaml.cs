/*
 * WPF search control code-behind; constructing it loads the XAML layout, and any searching comes
 * from that markup and its bindings, not from code here.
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

namespace Aldavel.Views.Tables.Search
{
    /// <summary>
    /// Interaction logic for PartnerSearchView.xaml
    /// </summary>
    public partial class PartnerSearchView : UserControl
    {
        public PartnerSearchView()
        {
            InitializeComponent();
        }
    }
}
