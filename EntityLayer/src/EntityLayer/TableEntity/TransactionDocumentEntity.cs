/*
 * Stores an attached file's bytes and name against a transaction head, keyed by a string id the
 * caller supplies.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer.TableEntity
{
    public class TransactionDocumentEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public string Id { get; set; }

        public byte[] Data { get; set; }

        public TransactionHeadEntity TransactionHeadEntity { get; set; }

        public string? TransactionHeadEntityId { get; set; }

        /// <summary>
        /// Not mapped to a column, so the temporary file path exists only in memory.
        /// </summary>
        [NotMapped]
        public string? TempFilePath { get; set; }

        public string FileName { get; set; } = string.Empty;
    }
}
