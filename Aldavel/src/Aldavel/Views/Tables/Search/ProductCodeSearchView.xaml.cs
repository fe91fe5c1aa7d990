/*
 * Code-behind for a WPF search control; its constructor loads the XAML-defined layout and bindings
 * and sets up nothing else in code.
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
    /// Interaction logic for ProductCodeSearchView.xaml
    /// </summary>
    public partial class ProductCodeSearchView : UserControl
    {
        public ProductCodeSearchView()
        {
            InitializeComponent();
        }
    }
}
