/*
 * WPF search control code-behind whose constructor only loads the layout declared in its XAML.
 */
using Autofac;
using System.Windows;
using System.Windows.Controls;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.ViewModel;

namespace Aldavel.Views.Tables.Search
{
	/// <summary>
	/// Interaction logic for ProductsSearchView.xaml
	/// </summary>
	public partial class ProductsSearchView : UserControl
	{
		public ProductsSearchView()
		{
			InitializeComponent();
		}
	}
}
