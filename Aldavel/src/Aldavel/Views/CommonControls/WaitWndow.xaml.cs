using System.Windows;

namespace Aldavel.Views.CommonControls
{
    /// <summary>
    /// Interaction logic for WaitWndow.xaml
    /// </summary>
    public partial class WaitWndow : Window
    {

        /// <summary>
        /// Holds no logic of its own beyond loading its XAML.
        /// </summary>
        public WaitWndow()
        {
            InitializeComponent();
        }
    }
}
