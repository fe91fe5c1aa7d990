/*
 * Window code-behind that only loads the markup declared in XAML.
 */
using System.Windows;

namespace Aldavel.Views.Tables.Edit
{
    public partial class SettingWindow
    {
        public SettingWindow()
        {
            InitializeComponent();
        }
    }
}
