/*
 * Runs general checks on transaction heads against the current date and against each head's line
 * bodies, and returns error strings. ValidationRule first tests the return period against today's
 * month and year, then runs the HSN check and the unit check. Each of those two checks loads a
 * head's bodies through IManageTransactions.ListBody, so the bodies are fetched twice per head,
 * once per check.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;

namespace GSTRAPI.Validations
{
    public class ValidationGeneral : IValidationGeneral
    {
        private readonly IManageTransactions _manageTransactions;
        public ValidationGeneral(IManageTransactions manageTransactions)
        {
            _manageTransactions = manageTransactions;
        }

        //return error messages
        public List<string>? ValidationRule(int month, int year, List<TransactionHeadListEntity> lst)
        {
            var errorMesssages = new List<string>();


            //Financial year cannot be greater than current year
            if (year > DateTime.Now.Year || (year == DateTime.Now.Year && month > DateTime.Now.Month))
            {
                errorMesssages.Add("Month and year should not be greater than current month and year");
            }


            //Verify HSN Value
            var invalidHSN = ValidHSN(lst);
            errorMesssages.AddRange(invalidHSN);


            //UQC IS NECESSARY.
            var invalidUQC = ValidUQC(lst);
            errorMesssages.AddRange(invalidUQC);

            return errorMesssages;
        }

        private List<string>? ValidHSN(List<TransactionHeadListEntity>? lst)
        {
            var errorMesssages = new List<string>();

            foreach (var item in lst)
            {

                // Bodies are read through the injected service by head Id, so lst supplies only
                // the heads.
                var bodies = _manageTransactions.ListBody(item.Head.Id);
                foreach (var bdy in bodies)
                {
                    var errorMessage = ValidateHSNCode(bdy.Body.HSNCode);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        // Each message carries the product name and the head's receipt number.
                        errorMesssages.Add(errorMessage + " For  Product Name " + bdy.Body.ProductName + " Receipt Number : " + item.Head.ReceiptNumber);
                    }
                }
            }

            return errorMesssages;
        }

        private List<string>? ValidUQC(List<TransactionHeadListEntity>? lst)
        {
            var errorMesssages = new List<string>();
            foreach (var item in lst)
            {
                var bodies = _manageTransactions.ListBody(item.Head.Id);
                foreach (var bdy in bodies)
                {
                    if (!IsValidUnit(bdy.Body.Unit))
                    {
                        errorMesssages.Add("Invalid unit " + bdy.Body.Unit + " For  Product Name " + bdy.Body.ProductName + " Receipt Number : " + item.Head.ReceiptNumber);
                    }
                }
            }

            return errorMesssages;
        }

        private bool IsValidUnit(string? unit)
        {
            var allowedTypes = CommonLib.CommonFunc.GetUnitList();
            // The unit must equal a listed Value exactly through Equals, so a null unit matches
            // nothing and is reported.
            if (allowedTypes.Any(x => x.Value.Equals(unit)))
            {
                return true;
            }
            return false;
        }

        private string ValidateHSNCode(string? hSNCode)
        {
            // Only presence is tested, so any non-empty HSN code passes whatever its length or
            // digits.
            if (string.IsNullOrEmpty(hSNCode))
            {
                return "HSN Code is missing.";
            }
            // An empty string signals a valid code, and ValidHSN adds nothing for empty results.
            return string.Empty;
        }
    }
}
