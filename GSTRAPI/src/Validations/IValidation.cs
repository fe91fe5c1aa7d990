/*
 * Groups the general check on a month, year and transaction list with the B2B and B2CL invoice
 * rules, each returning a list of error messages.
 */
using System.Collections.Generic;
using GSTRAPI.Models;
using GSTRAPI;
using EntityLayer;
using CommonLib;
using GSTRAPI.GSTR1.Models;

namespace GSTRAPI.Validations
{
    public interface IValidation
    {
        List<string> Validate(int month, int year, List<TransactionHeadListEntity> lst);

        List<string> ValidationRuleForB2B(int month, int year, List<B2BInvoice> lst);
        List<string> ValidationRuleForB2CL(int month, int year, List<B2CLInvoice> lst);

    }
}
