/*
 * Declares the asynchronous GSTR-1 steps. Upload and file take the transaction list, reset and
 * proceed take only the month and year, and ErrorMessages is a read-write list of error strings.
 */
using System.Collections.Generic;
using GSTRAPI.Models;
using System.Threading.Tasks;
using GSTRAPI.Nill;
using EntityLayer;

namespace GSTRAPI.Interface
{
    public interface IGSTR1API
    {        
        Task UploadGSTR1(int month, int year, List<TransactionHeadListEntity> lst);
        List<string> ErrorMessages { get; set; }
        Task FileGSTR1(int month, int year, List<TransactionHeadListEntity> lst);
        Task ResetGSTR1(int month, int year);
        Task ProceedToGSTR1(int month, int year);
    }
}
