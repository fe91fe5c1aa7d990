/*
 * Holds one bindable flag for showing vehicle details, which starts true and raises change
 * notification through SetProperty when assigned.
 */
using System.Windows.Forms;
using Aldavel.Model;
using CommonLib;

namespace Aldavel.ViewModel.Tables
{
    public class SettingHomeViewModel : Red_Inventory_Management.Model.BindableBase
    {
        
        public bool ShowVehicleDetails
        {
            get => _showVehicleDetails;
            set => SetProperty(ref _showVehicleDetails, value);
        }
        private bool _showVehicleDetails = true;

    }
}
