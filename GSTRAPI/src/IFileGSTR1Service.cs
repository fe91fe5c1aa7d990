/*
 * Builds a GSTR-1 filing model from a month, a year and a list of transactions.
 */
using System.Collections.Generic;
using GSTRAPI;
using CommonLib;
using Newtonsoft.Json;
using EntityLayer;
using GSTRAPI.GSTR1.Models;

namespace GSTRAPI
{
    public interface IFileGSTR1Service
    {
        FileGSTR1Model GetFileGSTR1(int month, int year, List<TransactionHeadListEntity> lst);
    }
}
