/*
 * Carries a new product code with its product and company ids; Id may be null.
 */
namespace UnitOfWorkDemo.Core.Models.ProductCode
{
    public class ProductCodeNewDTO
    {
        public string? Id { get; set; }
        public string Code { get; set; }
        public string ProductId { get; set; }
        public string CompanyId { get; set; }
    }
}
