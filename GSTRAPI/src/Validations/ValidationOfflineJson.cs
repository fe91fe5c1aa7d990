/*
 * Single entry point for offline-JSON validation that hands each request to an injected validator
 * for general transaction rules, B2B rules or B2CL rules, and returns their message lists
 * unchanged. Raw GSTR-1 JSON text goes instead to a Gstr1JsonValidator created on each call.
 */
using EntityLayer;

namespace GSTRAPI.Validations
{
    public class ValidationOfflineJson : IValidationOfflineJson
    {

        private IValidationGeneral _validationGeneral;
        private IValidationB2BOfflineJson _validationB2B;
        private IValidationB2CLOfflineJson _validationB2CL;
        public ValidationOfflineJson(IValidationGeneral validationGeneral,
           IValidationB2BOfflineJson validationB2B, IValidationB2CLOfflineJson validationB2CL)
        {
            _validationGeneral = validationGeneral;
            _validationB2B = validationB2B;
            _validationB2CL = validationB2CL;
        }

        public List<string>? Validate(int month, int year, List<TransactionHeadListEntity> lst)
        {
            return _validationGeneral.ValidationRule(month, year, lst);
        }
        
        public List<string>? ValidationRuleForB2B(int month, int year, List<B2BInvoiceOfflineJson> lst)
        {
           return _validationB2B.ValidationRuleForB2BOfflineJson(month, year, lst);
        }

        public List<string>? ValidationRuleForB2CL(int month, int year, List<B2CLInvoiceOfflineJson> lst)
        {
            return _validationB2CL.ValidationRuleForB2CL(month, year, lst);
        }
     
        public List<string>? ValidationRuleForJson(string json)
        {
            // The call goes through the IGstr1JsonValidator interface, and no state carries over
            // between calls because a new instance is made each time.
            return ((IGstr1JsonValidator)new Gstr1JsonValidator()).ValidateGstr1Json(json);
        }
    }
}
