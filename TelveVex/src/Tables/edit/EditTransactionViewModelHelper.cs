/*
 * Holds a private discount calculation for transaction editing; this class has no public members
 * of its own.
 */
using CommonLib;
using TelveVex.Tables.edit.Interfaces;

namespace TelveVex.Tables.edit
{
    public class EditTransactionViewModelHelper : IEditTransactionViewModelHelper
    {
        #region Private Methods
        private decimal GetDiscountAmount(decimal netPrice, decimal discountPercentage, string discountType)
        {
            decimal discountAmount = default;

            // Only the Percentage type gives a discount, so 200 net at 10 gives 20; any other type
            // string returns 0.
            if (discountType == DiscountTypeEnum.Percentage.ToString())
            {
                discountAmount = netPrice * discountPercentage / 100;
            }

            return discountAmount;
        }
        #endregion
    }
}
