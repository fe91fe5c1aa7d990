/*
 * Declares the B2B rule check for a month and year over offline JSON invoices, returning error
 * messages.
 */
using System.Collections.Generic;
using GSTRAPI.Models;
using GSTRAPI;
using EntityLayer;
using CommonLib;
using GSTRAPI.GSTR1.Models;

namespace GSTRAPI.Validations
{
    public interface IValidationB2BOfflineJson
    {
        List<string> ValidationRuleForB2BOfflineJson(int month, int year, List<B2BInvoiceOfflineJson> lst);
    }
}
