/*
 * Offline JSON counterpart of IValidation: it checks a period's transaction list, a raw JSON
 * string, and the B2B and B2CL offline invoice lists, each returning error messages.
 */
using System.Collections.Generic;
using GSTRAPI.Models;
using GSTRAPI;
using EntityLayer;
using CommonLib;
using GSTRAPI.GSTR1.Models;

namespace GSTRAPI.Validations
{
    public interface IValidationOfflineJson
    {
        List<string> Validate(int month, int year, List<TransactionHeadListEntity> lst);

        List<string> ValidationRuleForJson(string json);

        List<string> ValidationRuleForB2B(int month, int year, List<B2BInvoiceOfflineJson> lst);
        List<string> ValidationRuleForB2CL(int month, int year, List<B2CLInvoiceOfflineJson> lst);
    }
}
