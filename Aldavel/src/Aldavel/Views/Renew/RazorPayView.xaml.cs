using BusinessLayer;
using System.Windows.Controls;

namespace Aldavel.Views.Renew
{
    /// <summary>
    /// Interaction logic for RazorPayView.xaml
    /// </summary>
    public partial class RazorPayView : UserControl
    {
        /// <summary>
        /// Loads the payment view markup only.
        /// </summary>
        public RazorPayView()
        {
            InitializeComponent();
        }
    }
}
