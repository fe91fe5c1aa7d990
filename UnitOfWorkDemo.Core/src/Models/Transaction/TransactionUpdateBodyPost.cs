/*
 * Declares a transaction type with no members, so it carries no data.
 */
namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionUpdateBodyPost
    {

    }
}
