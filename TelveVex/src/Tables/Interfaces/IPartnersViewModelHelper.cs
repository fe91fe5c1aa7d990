/*
 * Declares two RefreshList overloads that fetch a page of partners: one is async with typed
 * values, the other synchronous with object arguments.
 */
using EntityLayer;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelveVex.Tables.Interfaces
{
    public interface IPartnersViewModelHelper
    {
        Task<List<PartnerEntity>> RefreshList(object parameter, string searchText, int startingIndex, int numberOfRecords);
        List<PartnerEntity> RefreshList(object parameter, object searchText, object startingIndex, object numberOfRecords);
    }
}
