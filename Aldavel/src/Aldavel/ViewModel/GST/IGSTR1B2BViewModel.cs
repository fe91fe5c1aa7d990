/*
 * Contract exposing a settable ProcessCommand for a view to bind to.
 */
using System.Windows.Input;

namespace Aldavel.ViewModel.GST
{
    public interface IGSTR1B2BViewModel
    {
        ICommand ProcessCommand { get; set; }
    }
}
