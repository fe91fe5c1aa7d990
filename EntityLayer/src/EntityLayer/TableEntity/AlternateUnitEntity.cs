using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer.TableEntity
{
    /// <summary>
    /// A unit the user adds under one of the Unit enum's units; ParentUnitId holds that enum's
    /// integer value as text.
    /// </summary>
    [Table("AlternateUnit")]
    public class AlternateUnitEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public string Id { get; set; }
        public string Name { get; set; }
        public string ParentUnitId { get; set; }
    }
}
