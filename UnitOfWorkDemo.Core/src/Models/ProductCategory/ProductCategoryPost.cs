/*
 * Carries a product category with its id, name, company id and an optional Guid.
 */
using System;

namespace UnitOfWorkDemo.Core.Models.ProductCategory
{
    public class ProductCategoryPost
    {
        public string Id { get; set; }
        public string Category { get; set; }
        public string CompanyId { get; set; }
        public Nullable<Guid> Guid { get; set; }
    }
}
