using System.Windows;
using System.Windows.Controls;

namespace Aldavel.Views.Menu
{
    /// <summary>
    /// Interaction logic for GSTR1MenuView.xaml
    /// </summary>
    public partial class GSTR1MenuView : UserControl
    {
        /// <summary>
        /// Loads the tax return menu markup; no DataContext is set here.
        /// </summary>
        public GSTR1MenuView()
        {
            InitializeComponent();
        }
    }
}
