/*
 * Builds a GSTR-3B upload model from a month, a year and a list of transactions.
 */
using GSTRAPI.GSTR1;
using GSTRAPI.GSTR3B.Models;
using GSTRAPI.Models;
using System.Collections.Generic;

namespace GSTRAPI.GSTR3B
{
    public interface IGSTR3BService
    {
        UploadGSTR3BModel GetUploadGSTR3BModel(int month, int year, List<EntityLayer.TransactionHeadListEntity> lst);
    }
}
