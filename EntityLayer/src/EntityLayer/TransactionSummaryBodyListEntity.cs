/*
 * Thin wrapper around one transaction summary line. Its parameterless constructor leaves Body
 * null.
 */
namespace EntityLayer
{
    public class TransactionSummaryBodyListEntity
    {
        public TransactionSummaryBodyListEntity() { }
        public TransactionSummaryBodyListEntity(TransactionSummaryBodyEntity body)
        {
            Body = body;
        }

        public TransactionSummaryBodyEntity Body { get; set; }
    }
}
