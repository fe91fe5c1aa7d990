/*
 * Paging source contract: an async total count, plus a record window by start index, size and
 * sort.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PagingControlProject.Custom_Control
{
    public interface IPageControlContract
    {
        Task<int> GetTotalCount();
        ICollection<object> GetRecordsBy(int startingIndex, int numberOfRecords, object sortData);
    }
}
