/*
 * Maps a row of the ProductCode table, which links a code to a product and has a sold-out flag and
 * a key the caller assigns.
 */
using CommonLib;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer.TableEntity
{
    [Table("ProductCode")]
    public class ProductCodeEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string Code { get; set; }

        [DefaultValue(false)]
        public bool IsSoldOut { get; set; }
    }
}
