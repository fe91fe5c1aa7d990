/*
 * Code-behind for a table user control whose layout and bindings live in the paired XAML file.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for CompanyInformationTableView.xaml
    /// </summary>
    public partial class CompanyInformationTableView : UserControl
    {
        public CompanyInformationTableView()
        {
            this.InitializeComponent();
        }
    }
}
