using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer.TableEntity
{
    /// <summary>
    /// A unit of measure; the caller supplies the key.
    /// </summary>
    [Table("Unit")]
    public class UnitEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
