using System.Windows;

namespace Aldavel.Views.InputDialogue
{
    /// <summary>
    /// The one-line input dialog (OTP) of InputDialogViewModel; the view model closes it through
    /// its CloseAction.
    /// </summary>
    public partial class InputDialogueView : Window
    {
        public InputDialogueView()
        {
            InitializeComponent();
        }
    }
}
