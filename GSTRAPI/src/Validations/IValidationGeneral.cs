/*
 * Declares a rule check over the transaction list for a month and year, returning error messages.
 */
using System.Collections.Generic;
using GSTRAPI.Models;
using GSTRAPI;
using EntityLayer;
using CommonLib;
using GSTRAPI.GSTR1.Models;

namespace GSTRAPI.Validations
{
    public interface IValidationGeneral
    {
        List<string> ValidationRule(int month, int year, List<TransactionHeadListEntity> lst);
    }
}
