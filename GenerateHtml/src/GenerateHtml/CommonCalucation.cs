/*
 * Computes invoice line amounts. GetSumPrice first asks IsTaxIncludeInPrice whether the line's
 * price already contains tax. It then strips the tax out, applies a discount through
 * GetDiscountAmount, or multiplies price by quantity. The result is rounded and divided by a
 * divisor the caller supplies.
 */
using log4net;
using CommonLib;
using EntityLayer;
using System;

namespace Aldavel.GenerateHtml
{
    public class CommonCalucation
    {
        /// <summary>
        /// Logger named after this class; GetSumPrice writes to it only when its two discount
        /// calculations disagree.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sale and SaleReturn read the sell-price flag and every other transaction type reads the
        /// cost-price flag. A value set on the line body overrides the product's flag, and a line
        /// with neither counts as tax-exclusive. item.Body must not be null here.
        /// </summary>
        public static bool IsTaxIncludeInPrice(TransactionBodyListEntity item, TransactionType transactionType)
        {
            if (transactionType == TransactionType.Sale || transactionType == TransactionType.SaleReturn)
            {
                if (item.Body.IsTaxIncludedInSellPrice.HasValue) return item.Body.IsTaxIncludedInSellPrice.Value; // if value is not null then return the value
            }
            else
            {
                if (item.Body.IsTaxIncludedInCostPrice.HasValue) return item.Body.IsTaxIncludedInCostPrice.Value; // if value is not null then return the value
            }

            if (item.Product != null)
            {
                if (transactionType == TransactionType.Sale || transactionType == TransactionType.SaleReturn)
                {
                    return item.Product.IsTaxIncludedInSellPrice;
                }
                else
                {
                    return item.Product.IsTaxIncludedInCostPrice;
                }
            }
            else
            {
                return false;
            }
        }


        public static decimal GetSumPrice(TransactionBodyListEntity transactionBodyListEntity, string quantity, bool showGST,
                                               bool showAmountAfterDiscount, string discount, TransactionType transactionType,
                                                decimal defaultValueForDivideBy = 1, int defaultValueForDecimalPlaces = 2)
        {
            // Each early exit returns 0 before any parsing. The quantity test compares text, so
            // only the exact string "0" exits here, while "0.00" goes through the full
            // calculation.
            if (transactionBodyListEntity.Body == null) return 0;

            if (transactionBodyListEntity.Body.Price == 0)
                return 0;

            if (quantity == "0")
                return 0;

            decimal amount = 0;

            bool isTaxIncludeInPrice = IsTaxIncludeInPrice(transactionBodyListEntity, transactionType);

            if (isTaxIncludeInPrice)
            {
                decimal sumPrice = 0m;
                // Convert.ToDecimal parses the quantity in the current culture and throws
                // FormatException on non-numeric text; the tax-inclusive total is not rounded
                // here.
                sumPrice = transactionBodyListEntity.Body.Price * Convert.ToDecimal(quantity);

                if (showGST) //Also show only the rounded amount
                {
                    decimal percentage = 0m;
                    // The body's slab is used unless it is NoTax, in which case the product's slab
                    // is used; the enum description must parse as a decimal.
                    if (transactionBodyListEntity.Body.GSTTaxSlab != GSTTaxSlabEnum.NoTax)
                        percentage = Convert.ToDecimal(transactionBodyListEntity.Body.GSTTaxSlab.GetEnumDescription());
                    else
                        percentage = Convert.ToDecimal(transactionBodyListEntity.Product.GSTTaxSlab.GetEnumDescription());

                    // Removes tax from an inclusive total: with a slab description of "18", a
                    // total of 118 becomes 118 / 118 * 100 = 100.
                    amount = (sumPrice / (100 + percentage)) * 100;
                    amount = Math.Round(amount, defaultValueForDecimalPlaces);
                }
                else
                {
                    amount = sumPrice;
                }
            }
            else
            {
                if (showAmountAfterDiscount)
                {
                    // The tax-exclusive price is rounded before multiplying, so with 2 places a
                    // price of 10.456 and quantity 3 gives 10.46 * 3 = 31.38.
                    decimal price = Math.Round(transactionBodyListEntity.Body.Price, defaultValueForDecimalPlaces) * Convert.ToDecimal(quantity);
                    // A cross-check only: it treats the discount string as a percentage, and
                    // Convert.ToDecimal turns a null string into 0. The amount actually subtracted
                    // comes from the body's own DiscountType and Discount, and a mismatch is
                    // logged without changing the result.
                    decimal discountAmount2 = Math.Round((Math.Round(transactionBodyListEntity.Body.Price, defaultValueForDecimalPlaces) * Convert.ToDecimal(quantity) * Convert.ToDecimal(discount) / 100), 2);
                    decimal discountAmount = GetDiscountAmount(price, transactionBodyListEntity.Body.DiscountType, transactionBodyListEntity.Body.Discount);
                    if (discountAmount2 != discountAmount)
                    {
                        log.Error("discountAmount is not correct. inside GetSuPrice() in CommonBusniess");
                    }
                    amount = price - discountAmount;
                }
                else
                {
                    amount = Math.Round(transactionBodyListEntity.Body.Price, defaultValueForDecimalPlaces) * Convert.ToDecimal(quantity);
                }
            }

            // A divisor of 0 becomes 1 so the division cannot throw DivideByZeroException.
            // Rounding happens before dividing and the quotient is not rounded again, so 100
            // divided by 3 keeps every digit. Math.Round rounds midpoints to even, so 2.345
            // becomes 2.34.
            defaultValueForDivideBy = defaultValueForDivideBy == 0 ? 1 : defaultValueForDivideBy;
            return Math.Round(amount, defaultValueForDecimalPlaces) / defaultValueForDivideBy;
        }

        /// <summary>
        /// A percentage is a share of netPrice (250 at 10 gives 25.00), an amount is taken as-is,
        /// and any other discount type gives 0. The result is always rounded to 2 places, whatever
        /// decimal places the caller uses.
        /// </summary>
        public static decimal GetDiscountAmount(decimal netPrice, DiscountTypeEnum discountTypeEnum, decimal discount)
        {
            decimal discountAmount = 0;
            if (discountTypeEnum == DiscountTypeEnum.Percentage)
            {
                discountAmount = netPrice * discount / 100;
            }
            else if (discountTypeEnum == DiscountTypeEnum.Amount)
            {
                discountAmount = discount;
            }
            return Math.Round(discountAmount, 2);
        }
    }
}
