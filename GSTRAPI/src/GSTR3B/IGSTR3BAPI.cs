using GSTRAPI.GSTR1;
using GSTRAPI.GSTR3B.Models;
using GSTRAPI.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GSTRAPI.GSTR3B
{
    public interface IGSTR3BAPI
    {

        /// <summary>
        /// Filled by the upload, so read it after awaiting.
        /// </summary>
        List<string> ErrorMessages { get; set; }
        Task UploadGSTR3B(int month, int year, List<EntityLayer.TransactionHeadListEntity> lst);
        Task FileGSTR3B(int month, int year, List<EntityLayer.TransactionHeadListEntity> lst);
        /// <summary>
        /// Reset and proceed take only the period, as for GSTR-1.
        /// </summary>
        Task ResetGSTR3B(int month, int year);
        Task ProceedToFileGSTR3B(int month, int year);
    }
}
