namespace UnitOfWorkDemo.Core.Models.ProductSubCategory
{
    /// <summary>
    /// Id selects the subcategory to change within CompanyId.
    /// </summary>
    public class ProductSubCategoryUpdateDTO
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string CompanyId { get; set; }
        public string CategoryId { get; set; }
    }
}
