/*
 * Declares the B2B invoice rule check for a month and year, returning error messages.
 */
using System.Collections.Generic;
using GSTRAPI.Models;
using GSTRAPI;
using EntityLayer;
using CommonLib;
using GSTRAPI.GSTR1.Models;

namespace GSTRAPI.Validations
{
    public interface IValidationB2B
    {
        List<string> ValidationRuleForB2B(int month, int year, List<B2BInvoice> lst);
    }
}
