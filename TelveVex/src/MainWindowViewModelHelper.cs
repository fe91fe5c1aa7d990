/*
 * Declares an empty helper class whose public constructor does nothing.
 */
namespace TelveVex
{
    public class MainWindowViewModelHelper
    {
        public MainWindowViewModelHelper()
        {
        }
    }
}
