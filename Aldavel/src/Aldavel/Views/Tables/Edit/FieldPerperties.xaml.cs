/*
 * Code-behind for a user control whose layout and behavior come from its XAML alone.
 */
using System.Windows;
using System.Windows.Controls;

namespace Aldavel.Views.Tables.Edit
{
    /// <summary>
    /// Interaction logic for FieldPerperties.xaml
    /// </summary>
    public partial class FieldPerperties : UserControl
    {
        public FieldPerperties()
        {
            InitializeComponent();
        }
    }
}
