using System.Windows.Controls;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for ReminderView.xaml
    /// </summary>
    public partial class ReminderView : UserControl
    {
        /// <summary>
        /// Loads the reminder markup; data comes from whatever DataContext the host supplies.
        /// </summary>
        public ReminderView()
        {
            InitializeComponent();
        }
    }
}
