/*
 * Records a product code used on a transaction body line, keeping both the code's id and its text
 * along with the transaction type.
 */
using CommonLib;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace EntityLayer.TableEntity
{
    public class TransactionProductCodeEntity : Entity
    {
        public string Id { get; set; }
        public string ProductCodeId { get; set; }
        public string ProductCode { get; set; }
        public string TransactionBodyId { get; set; }
        public TransactionType TransactionType { get; set; }
    }
}
