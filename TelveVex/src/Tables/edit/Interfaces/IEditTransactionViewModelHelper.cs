namespace TelveVex.Tables.edit.Interfaces
{
    /// <summary>
    /// The helper of the transaction edit screen.
    /// </summary>
    public interface IEditTransactionViewModelHelper
    {
    }
}
