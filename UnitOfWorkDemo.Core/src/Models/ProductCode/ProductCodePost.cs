/*
 * Has the same shape as the new-code model: a code, product and company ids, and a nullable Id.
 */
namespace UnitOfWorkDemo.Core.Models.ProductCode
{
    public class ProductCodePost
    {
        public string? Id { get; set; }
        public string Code { get; set; }
        public string ProductId { get; set; }
        public string CompanyId { get; set; }
    }
}
