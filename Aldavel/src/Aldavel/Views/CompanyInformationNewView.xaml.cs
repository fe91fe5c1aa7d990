/*
 * Code-behind for a user control whose layout and bindings are defined in its XAML markup.
 */
using System.Windows.Controls;

namespace Aldavel.Views
{
    /// <summary>
    /// Interaction logic for CompanyInformationNewView.xaml
    /// </summary>
    public partial class CompanyInformationNewView : UserControl
    {
        public CompanyInformationNewView()
        {
            this.InitializeComponent();
        }
    }
}
