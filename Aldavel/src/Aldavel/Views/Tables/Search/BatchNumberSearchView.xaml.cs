/*
 * Code-behind for a search user control; InitializeComponent builds the controls declared in its
 * XAML markup.
 */
using System.Windows.Controls;

namespace Aldavel.Views.Tables.Search
{
    /// <summary>
    /// Interaction logic for BatchNumberSearchView.xaml
    /// </summary>
    public partial class BatchNumberSearchView : UserControl
    {
        public BatchNumberSearchView()
        {
            this.InitializeComponent();
        }
    }
}
