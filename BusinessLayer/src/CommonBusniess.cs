/*
 * Static helpers that turn the paging control's SortData into API request models and work out line
 * totals for transactions and for profit-and-loss. The request models take their company and
 * client ids from the shared Common.CommonInfo state. When sortData is null, the company id comes
 * instead from a new CommonFuncDI. GetSumPrice_Temp uses IsTaxIncludeInPrice_Temp to decide
 * whether a price already holds tax, and then strips the GST slab or subtracts a discount from
 * GetDiscountAmount_Temp. Amounts are rounded to two places with Math.Round's default
 * round-half-to-even.
 */
using System;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.TableEntity;
using Newtonsoft.Json;
using PagingControlProject;
using System.Reflection;
using UnitOfWorkDemo.Core.Models.Common;

namespace BusinessLayer
{
    public static class CommonBusniess
    {
        #region Fields

        private static IFileConfig _fileConfig;
        /// <summary>
        /// Starts as true and is only read or written through the useWebDatabase property; nothing
        /// else in this class uses it.
        /// </summary>
        private static bool _useWebDatabase = true;
        /// <summary>
        /// Logger for this class; GetSumPrice_Temp writes to it when its two discount calculations
        /// disagree.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
        #region Constructor

        /// <summary>
        /// The runtime runs this once, before the first static member is used, so _fileConfig is
        /// set before any helper runs.
        /// </summary>
        static CommonBusniess()
        {
            _fileConfig = new FileConfig();
        }

        #endregion

        #region Properties

        public static bool useWebDatabase
        {
            get
            {
                return _useWebDatabase;
            }
            set
            {
                _useWebDatabase = value;
            }
        }

        #endregion

        #region PagingControl_SortDataAPI

        public static UnitOfWorkDemo.Core.Models.Common.SortDataAPI ConvertToSortDataAPI(SortData sortData)
        {
            CommonFuncDI _commonFunc = new CommonFuncDI();
            // With no sort data, the request keeps the model's defaults apart from the company id
            // and a sort on the Name column.
            if (sortData == null)
            {
                return new UnitOfWorkDemo.Core.Models.Common.SortDataAPI { CompanyId = _commonFunc.GetSelectedCompanyId(), ColumnName = "Name" };
            }
            else
            {
                // The company id here comes from CommonInfo.SelectedCompanyId, not CommonFuncDI,
                // so the two branches can give different ids if those sources disagree; a null
                // PeopleType becomes 0.
                return new UnitOfWorkDemo.Core.Models.Common.SortDataAPI
                {
                    FromDate = sortData.FromDate,
                    ToDate = sortData.ToDate,
                    SearchText = sortData.SearchText,
                    ColumnName = sortData.ColumnName,
                    CompanyId = Common.CommonInfo.SelectedCompanyId,
                    ListDirection = sortData.ListSortDirection,
                    PeopleType = sortData.PeopleType ?? 0,
                    IsDateEnable = sortData.IsDateEnable
                };
            }
        }

        public static UnitOfWorkDemo.Core.Models.Common.SortDataProductAPI ConvertToSortDataProductAPI(SortData sortData)
        {
            CommonFuncDI _commonFunc = new CommonFuncDI();
            if (sortData == null)
            {
                return new UnitOfWorkDemo.Core.Models.Common.SortDataProductAPI
                {
                    CompanyId = _commonFunc.GetSelectedCompanyId(),
                    ClientId = Common.CommonInfo.ClientId,
                    IsSeparateProductForEveryCompany = Common.CommonInfo.IsSeparateCustomersForEveryCompany
                };
            }
            else
            {
                return new UnitOfWorkDemo.Core.Models.Common.SortDataProductAPI
                {
                    SearchText = sortData.SearchText,
                    CompanyId = Common.CommonInfo.SelectedCompanyId,
                    IsSeparateProductForEveryCompany = sortData.IsSeparateCustomersForEveryCompany==null?Common.CommonInfo.IsSeparateCustomersForEveryCompany: sortData.IsSeparateCustomersForEveryCompany ?? false,
                    ClientId = Common.CommonInfo.ClientId
                };
            }
        }

        public static UnitOfWorkDemo.Core.Models.Common.SortDataPartyAPI ConvertToSortDataPartyAPI(SortData sortData)
        {
            CommonFuncDI _commonFunc = new CommonFuncDI();
            if (sortData == null)
            {
                return new UnitOfWorkDemo.Core.Models.Common.SortDataPartyAPI
                {
                    PeopleType = sortData?.PeopleType,
                    CompanyId = _commonFunc.GetSelectedCompanyId(),
                    ClientId = Common.CommonInfo.ClientId,
                    IsSeparatePartyForEveryCompany = Common.CommonInfo.IsSeparatePartyForEveryCompany
                };
            }
            else
            {
                return new UnitOfWorkDemo.Core.Models.Common.SortDataPartyAPI
                {
                    PeopleType = sortData.PeopleType,
                    SearchText = sortData.SearchText,
                    CompanyId = Common.CommonInfo.SelectedCompanyId,
                    ClientId = Common.CommonInfo.ClientId,
                    IsSeparatePartyForEveryCompany = Common.CommonInfo.IsSeparatePartyForEveryCompany
                };
            }
        }


        public static bool IsEveryCompanyHasSeparateCustomers()
        {
            // Reads the value attribute of that node in common_setting.xml, with "true" as the
            // default; Convert.ToBoolean takes "true" or "false" in any letter case and throws
            // FormatException on other text. Nothing is cached, so each call reads the setting
            // again through ReadAttribute.
            bool IsEveryCompanyHasSeparateCustomers = Convert.ToBoolean(((ICommonFuncDI)new CommonFuncDI()).ReadAttribute("common_setting.xml", "//Application/IsEveryCompanyHasSeparateCustomers", "value", "true"));
            return IsEveryCompanyHasSeparateCustomers;
        }

        /// <summary>
        /// This method is temporarily since the op_list_item table not follow Absolute principal.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="transactionType"></param>
        private static bool IsTaxIncludeInPrice_Temp(TransactionBodyListEntity item, TransactionType transactionType)
        {
            if (item.Product != null)
            {
                // Sale and SaleOrder lines follow the product's sell-price flag, and every other
                // transaction type follows the cost-price flag; a line with no Product counts as
                // tax-exclusive.
                switch (transactionType)
                {
                    case TransactionType.Sale:
                    case TransactionType.SaleOrder:
                        return item.Product.IsTaxIncludedInSellPrice;
                    default:
                        return item.Product.IsTaxIncludedInCostPrice;
                }
            }
            return false;
        }


        public static decimal GetSumPrice_Temp(TransactionBodyListEntity transactionBodyListEntity, string quantity, bool showGST, bool showAmountAfterDiscount, string discount, TransactionType transactionType)
        {
            // A missing body, a zero price or a zero Body.Quantity all give 0. The amount itself
            // is then worked out from the quantity string, not from Body.Quantity.
            if (transactionBodyListEntity.Body == null)
                return decimal.Zero;
            else if (transactionBodyListEntity.Body.Price == decimal.Zero || transactionBodyListEntity.Body.Quantity == decimal.Zero)
                return decimal.Zero;

            decimal retVal;
            // The tax-inclusive branch is checked first, so a tax-inclusive line never has a
            // discount subtracted, even when showAmountAfterDiscount is true.
            if (IsTaxIncludeInPrice_Temp(transactionBodyListEntity, transactionType))
            {
                decimal baseValue = default(decimal);
                // Convert.ToDecimal parses quantity using the current culture and throws
                // FormatException on text that is not a number.
                baseValue = transactionBodyListEntity.Body.Price * Convert.ToDecimal(quantity);
                if (showGST)
                {
                    decimal gSTTaxSlab = default(decimal);
                    // The line's own slab is used unless it is NoTax, in which case the product's
                    // slab is used. Either way the enum's description text must parse as a
                    // decimal.
                    if (transactionBodyListEntity.Body.GSTTaxSlab != GSTTaxSlabEnum.NoTax)
                        gSTTaxSlab = Convert.ToDecimal(transactionBodyListEntity.Body.GSTTaxSlab.GetEnumDescription());
                    else
                        gSTTaxSlab = Convert.ToDecimal(transactionBodyListEntity.Product.GSTTaxSlab.GetEnumDescription());

                    // Takes the tax back out of a gross amount. Example: base 118 with a slab
                    // described as 18 gives 118 / 118 * 100 = 100.00.
                    retVal = (baseValue / (100.0m + gSTTaxSlab)) * 100.0m;
                    retVal = Math.Round(retVal, 2);
                }
                else
                    retVal = baseValue;
            }
            else if (showAmountAfterDiscount)
            {
                decimal retVal_UnChanged = Math.Round((transactionBodyListEntity.Body.Price), 2) * Convert.ToDecimal(quantity);

                // Uses the discount string as a percentage. It serves only as a cross-check
                // against the amount below and never reaches the result.
                decimal discountAmount_Old = Math.Round(Math.Round((transactionBodyListEntity.Body.Price), 2) * Convert.ToDecimal(quantity) * Convert.ToDecimal(discount) / 100.0m, 2);

                // The discount actually subtracted comes from the body's DiscountType and
                // Discount. Example: price 10.004 rounds to 10.00, so quantity 3 gives 30.00, and
                // a 10 percent discount leaves 27.00.
                decimal discountAmount = CommonBusniess.GetDiscountAmount_Temp(retVal_UnChanged, transactionBodyListEntity.Body.DiscountType, transactionBodyListEntity.Body.Discount);

                // When the two figures differ, an error is logged but calculation continues with
                // the body-based amount.
                if (discountAmount_Old != discountAmount)
                    log.Error("discountAmount is not correct. inside GetSuPrice() in CommonBusniess");
                retVal = retVal_UnChanged - discountAmount;
            }
            else
                retVal = Math.Round(transactionBodyListEntity.Body.Price, 2) * Convert.ToDecimal(quantity);
            return Math.Round(retVal, 2);
        }

        public static decimal GetDiscountAmount_Temp(decimal netPrice, DiscountTypeEnum discountTypeEnum, decimal discount)
        {
            decimal discountAmount = default(decimal);

            if (discountTypeEnum == DiscountTypeEnum.Percentage)
            {
                // Example: net price 30 with discount 10 gives 3.00. Any other enum value leaves
                // the amount at 0.
                discountAmount = (netPrice * discount) / 100.0m;
            }
            else if (discountTypeEnum == DiscountTypeEnum.Amount)
            {
                discountAmount = discount;
            }
            // Rounds half to even, so 2.345 becomes 2.34.
            return Math.Round(discountAmount, 2);
        }

        public static decimal GetSumPriceForProfitNLoss(ProductListEntity productListEntity, string quantity, bool showGST, bool showAmountAfterDiscount, string discount, TransactionType transactionType)
        {
            decimal retVal;
            // Always uses the product's cost price and cost-price tax flag, whatever
            // transactionType is, and has no zero or null guard before the arithmetic.
            if (productListEntity.IsTaxIncludedInCostPrice)
            {
                decimal baseValue = default(decimal);
                baseValue = productListEntity.CostPrice * Convert.ToDecimal(quantity);
                if (showGST)
                {
                    decimal gSTTaxSlab = default(decimal);
                    gSTTaxSlab = Convert.ToDecimal(productListEntity.GSTTaxSlab.GetEnumDescription());

                    retVal = (baseValue / (100.0m + gSTTaxSlab)) * 100.0m;
                    retVal = Math.Round(retVal, 2);
                }
                else
                    retVal = baseValue;
            }
            else if (showAmountAfterDiscount)
            {
                decimal retVal_UnChanged = Math.Round((productListEntity.CostPrice), 2) * Convert.ToDecimal(quantity);

                // The discount here is always treated as a percentage of the rounded cost price
                // times quantity, taken from the discount string.
                decimal discountAmount = Math.Round(Math.Round((productListEntity.CostPrice), 2) * Convert.ToDecimal(quantity) * Convert.ToDecimal(discount) / 100.0m, 2);
                retVal = retVal_UnChanged - discountAmount;
            }
            else
                retVal = Math.Round(productListEntity.CostPrice, 2) * Convert.ToDecimal(quantity);
            return Math.Round(retVal, 2);
        }

        #endregion
    }
}
