/*
 * Stores a file's bytes and name against a partner, keyed by a string id the caller assigns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer.TableEntity
{
    public class PartyDocumentEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public string Id { get; set; }

        public byte[] Data { get; set; }

        public PartnerEntity Partner { get; set; }

        public string? PartnerId { get; set; }

        /// <summary>
        /// Left out of the mapped columns, so the temporary path is not persisted.
        /// </summary>
        [NotMapped]
        public string? TempFilePath { get; set; }

        public string FileName { get; set; } = string.Empty;



    }
}
