/*
 * Checks a GSTR-1 JSON string and returns a list of error messages.
 */
using System.Collections.Generic;
using GSTRAPI.Models;
using GSTRAPI;
using EntityLayer;
using CommonLib;
using GSTRAPI.GSTR1.Models;

namespace GSTRAPI.Validations
{
    public interface IGstr1JsonValidator
    {
        List<string> ValidateGstr1Json(string json);
    }
}
