/*
 * Declares the B2CL rule check over offline JSON invoices, using the same method name as
 * IValidationB2CL.
 */
using System.Collections.Generic;
using GSTRAPI.Models;
using GSTRAPI;
using EntityLayer;
using CommonLib;
using GSTRAPI.GSTR1.Models;

namespace GSTRAPI.Validations
{
    public interface IValidationB2CLOfflineJson
    {
        List<string> ValidationRuleForB2CL(int month, int year, List<B2CLInvoiceOfflineJson> lst);
    }
}
