/*
 * Declares an empty internal class with no members or behavior.
 */
namespace EntityLayer.ListEntity
{
    internal class BalanceSheetList
    {
    }
}
