using System;

namespace UnitOfWorkDemo.Core.Models.ProductSubCategory
{
    /// <summary>
    /// Create or list shape of a subcategory, filled by name from ProductSubCategoryEntity. A null
    /// Guid means none was given.
    /// </summary>
    public class ProductSubCategoryPost
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string CompanyId { get; set; }
        public string CategoryId { get; set; }
        public Nullable<Guid> Guid { get; set; }
    }
}
