/*
 * Holds no state or behaviour; the parameterless constructor is empty, so creating an instance
 * does nothing.
 */
using log4net;
using PagingControlProject;
using PagingControlProject.Custom_Control;
using Red_Inventory_Management.Model;
using System.Net.NetworkInformation;
using System.Windows;
using Aldavel.Model;

namespace Aldavel.ViewModel.GST
{
    public class ViewFileGSTR1DataViewModel
    {
        public ViewFileGSTR1DataViewModel()
        {

        }
    }
}
