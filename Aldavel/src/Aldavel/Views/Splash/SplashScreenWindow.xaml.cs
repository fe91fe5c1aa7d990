using System.Windows;

namespace Aldavel.Views.Splash
{
    /// <summary>
    /// Interaction logic for SplashScreenWindow.xaml
    /// </summary>
    public partial class SplashScreenWindow : Window
    {
        /// <summary>
        /// Loads the splash markup; showing and closing happen elsewhere.
        /// </summary>
        public SplashScreenWindow()
        {
            InitializeComponent();
        }
    }
}
