/*
 * Routes each validation request to one of three injected rule sets: general transaction rules,
 * B2B rules or B2CL rules. It adds no checks of its own. Month, year and the list pass through
 * unchanged, and the delegate's list is returned as is.
 */
using EntityLayer;

namespace GSTRAPI.Validations
{
    public class Validation : IValidation
    {
        private IValidationGeneral _validationGeneral;
        private IValidationB2B _validationB2B;
        private IValidationB2CL _validationB2CL;
        public Validation(IValidationGeneral validationGeneral, IValidationB2B validationB2B, IValidationB2CL validationB2CL) {
            _validationGeneral = validationGeneral;
            _validationB2B = validationB2B;
            _validationB2CL = validationB2CL;
        }

        public List<string> Validate(int month, int year,List<TransactionHeadListEntity> lst)
        {
            return _validationGeneral.ValidationRule(month, year, lst);
        }

        public List<string> ValidationRuleForB2B(int month, int year, List<B2BInvoice> lst)
        {
            return _validationB2B.ValidationRuleForB2B(month, year,lst);
        }

        public List<string> ValidationRuleForB2CL(int month, int year, List<B2CLInvoice> lst)
        {
            return _validationB2CL.ValidationRuleForB2CL(month, year,lst);
        }
    }

}
