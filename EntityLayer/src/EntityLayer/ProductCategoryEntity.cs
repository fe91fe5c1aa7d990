/*
 * Maps a category row in ProdCategory, with navigation collections for its subcategories and
 * products.
 */
using Common;
using CommonLib;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer
{
    [Table("ProdCategory")]
    public class ProductCategoryEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// This CompanyId hides the inherited Entity.CompanyId, and the two are separate
        /// properties.
        /// </summary>
        public string CompanyId { get; set; }
        public ICollection<ProductSubCategoryEntity>? SubCategories { get; set; }
        public ICollection<ProductEntity>? Products { get; set; }
    }
}
