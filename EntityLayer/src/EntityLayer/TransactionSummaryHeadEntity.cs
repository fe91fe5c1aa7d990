/*
 * Maps a row of the TransactionSummaryHeader table, which holds the totals, taxes and shipping
 * details of one summary transaction for a company. Its Guid key is not generated by the database,
 * so callers supply it. Most amounts are nullable, while TotalValue and TaxableValue always carry
 * a value.
 */
using CommonLib;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer
{
    [Table("TransactionSummaryHeader")]
    public class TransactionSummaryHeadEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public Guid Id { get; set; }
        public TransactionSummaryType TransactionType { get; set; }

        /// <summary>
        /// Held as nullable decimals even though they count recipients and entries.
        /// </summary>
        public decimal? NoOfRecipients { get; set; }

        public decimal? NoOfEntries { get; set; }

        /// <summary>
        /// Date on which transaction is created.
        /// </summary>
        public DateTime Date { get; set; }

        public decimal TotalValue { get; set; }

        public decimal TaxableValue { get; set; }

        public decimal? RoundOff { get; set; }

        public decimal? CESS1 { get; set; }

        public decimal? CESS2 { get; set; }

        public string? Transporter { get; set; }

        /// <summary>
        /// The shipping recipient is kept as a separate name and address, both optional.
        /// </summary>
        public string? ShippedToName { get; set; }
        public string? ShippedToAddress { get; set; }

        public string? DispatchFrom { get; set; }

        public string? ReceiptNumber { get; set; }

        public string? Description { get; set; }

        public string? VehicleNumber { get; set; }

        public string? CompanyId { get; set; }

        public string? ReferenceNumber { get; set; }

        public string? WorkOrderNumber { get; set; }

        /// <summary>
        /// The IGST, CGST and SGST totals are kept as separate nullable columns.
        /// </summary>
        public decimal? TotalIGST { get; set; }
        public decimal? TotalCGST { get; set; }
        public decimal? TotalSGST { get; set; }

    }
}
