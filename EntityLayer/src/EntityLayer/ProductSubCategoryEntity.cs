/*
 * Maps a subcategory row in ProdSubCategory, tied to its parent category by CategoryId and holding
 * its products.
 */
using Common;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer
{
    [Table("ProdSubCategory")]
    public class ProductSubCategoryEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This CompanyId hides the inherited Entity.CompanyId.
        /// </summary>
        public string CompanyId { get; set; }
        public string CategoryId { get; set; }

        public virtual ICollection<ProductEntity>? Products { get; set; }
    }
}
