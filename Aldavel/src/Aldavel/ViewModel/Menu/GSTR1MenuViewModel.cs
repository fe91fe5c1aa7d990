/*
 * An empty view model that derives from BindableBase and holds no state or commands.
 */
using Red_Inventory_Management.Model;

namespace Aldavel.ViewModel.Menu
{
    public class GSTR1MenuViewModel : BindableBase
    {
        public GSTR1MenuViewModel()
        {
        }
    }
}
