/*
 * Code-behind for the new-user window, which builds a NewUserViewModel from the login service and
 * the caller's mobile number setting, then copies in the licence key, software type, and dates.
 */
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using System.Windows;
using System.Windows.Input;

namespace Red_Inventory_Management.Views
{
    /// <summary>
    /// Interaction logic for NewUserWindow.xaml
    /// </summary>
    public partial class NewUserWindow : Window
    {
        private IManageLogin _manageLogin;
        private bool showMobielNumber;
        public NewUserWindow(IManageLogin manageLogin, bool showMobielNumber, bool isAdmin = false, string mobileNumber = "",
            string key = "",
            DateTime? startDate = null, DateTime? endDate = null, CommonLib.SoftwareType softwareType = CommonLib.SoftwareType.Trial)
        {
            InitializeComponent();
            _manageLogin = manageLogin;
            // Optional arguments default to an empty key and mobile number, null start and end
            // dates, and the Trial software type; isAdmin is not passed on.
            ViewModel.NewUserViewModel vm = new(manageLogin, showMobielNumber, mobileNumber);
            vm.Key = key;
            vm.SoftwareType = softwareType;
            vm.StartDate = startDate;
            vm.EndDate = endDate;
            // The window reference is set before the view model becomes the DataContext.
            vm.NewUserWindow = this;
            DataContext = vm;
        }
    }
}
