using System.Windows.Controls;

namespace Aldavel.Views.Tables
{
    /// <summary>
    /// Interaction logic for Homeview.xaml
    /// </summary>
    public partial class Homeview : UserControl
    {
        public Homeview()
        {
            // The markup declares only an empty grid.
            this.InitializeComponent();
        }
    }
}
