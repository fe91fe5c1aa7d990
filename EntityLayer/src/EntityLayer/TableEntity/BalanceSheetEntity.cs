/*
 * Maps a dated balance sheet line with an account name, an optional amount, type and subcategory,
 * and a company; its string key is assigned by the caller, not by the database.
 */
using CommonLib;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer.TableEntity
{
    public class BalanceSheetEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Key]
        public string? Id { get; set; }

        public DateTime DateTime { get; set; }
        public string AccountName { get; set; }
        public decimal? Amount { get; set; }


        public BalanceSheetAccountType? AccountType { get; set; }


        public string? SubCategory { get; set; }

        public string? CompanyId { get; set; }
    }



}
