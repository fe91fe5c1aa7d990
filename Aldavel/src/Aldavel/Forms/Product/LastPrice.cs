/*
 * Looks up the last price, batch number and discount a partner was given for a product by scanning
 * that partner's transaction heads newest first. GetLastPrice fetches the heads and drops the
 * receipt being edited. It then tries a match on product id and, only if that finds nothing, a
 * match on product name. The name search yields only a price, so in that case the batch number
 * stays null and the discount zero.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using PagingControlProject;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class LastPrice
    {
        private readonly IManageTransactions _manageTransactions;

        public LastPrice(IManageTransactions manageTransactions)
        {
            _manageTransactions = manageTransactions;
        }

        /// <summary>
        /// Returns the most recent price, batch and discount this partner used for the product,
        /// taken from the partner's customer-side heads dated up to now.
        /// </summary>
        public async Task<LastPriceReturn> GetLastPrice(string productId, string productName, string partnerId, string receiptNumber)
        {
            decimal? lastPrice = 0;
            var isCustomer = true;
            var isDealer = false;
            // The date range runs from DateTime.MinValue to the moment of the call, so heads dated
            // later than now are not listed.
            var head = new SortData("Date");
            head.FromDate = DateTime.MinValue;
            head.ToDate =DateTime.Now;
            string batchNumber = "";
            decimal discount = 0;
            if (string.IsNullOrEmpty(partnerId))
            {
                // With no partner there is nothing to search, and the empty result has Price 0,
                // Discount 0 and a null BatchNumber.
                return new LastPriceReturn();
            }
            var headList =await _manageTransactions.ListHeadAsync(partnerId,isCustomer, isDealer, AccountType.Both, head);
            //the current receipt is left out so that its own price is not taken as the previous price
            if(!string.IsNullOrEmpty(receiptNumber))
            {
                headList = headList.Where(x => x.Head.Id != receiptNumber).ToList();
            }
            
            // Fills batchNumber and discount from the matched line and returns null, not 0, when
            // no line matched, which lets the next line tell a miss from a zero price.
            lastPrice = GetLastPriceByProductId(productId, headList, out batchNumber, out discount);
            lastPrice = lastPrice == null ? await GetLastPriceByProductName(productName, headList) : lastPrice;
            // Math.Round uses its default to-even mode here, so 12.345 becomes 12.34 and 12.355
            // becomes 12.36; a miss on both searches gives 0.
            return new LastPriceReturn 
            { 
                Price = Math.Round(lastPrice ?? 0, 2),
                BatchNumber = batchNumber,
                Discount=discount
            };
        }

        private async Task<decimal?> GetLastPriceByProductName(string productName, List<TransactionHeadListEntity> headList)
        {
            decimal? lastPrice = null;
            TransactionBodyEntity? transactionBody = null;
            foreach (var head in headList.OrderByDescending(x => x.Head.Date))
            {
                transactionBody = (await _manageTransactions.ListBodyAsync(head.Head.Id))?.Where(x => x.Product != null && x.Product.Name == productName)?.Select(x => x.Body).FirstOrDefault();
                if (transactionBody != null)
                {
                    lastPrice = transactionBody.Price;
                    break;
                }
            }
            return lastPrice;
        }

        private decimal? GetLastPriceByProductId(string productId, List<TransactionHeadListEntity> headList, out string batchNumber, out decimal discount)
        {
            TransactionBodyEntity? transactionBody = null;
            decimal? lastPrice = null;
            batchNumber = null;
            discount = 0;
            foreach (var head in headList.OrderByDescending(x => x.Head.Date))
            {
                // Only the first matching line of the newest head that holds the product counts,
                // even if that head lists the product more than once.
                transactionBody = _manageTransactions.ListBody(head.Head.Id)?.Where(x => x.Product != null && x.Product.Id == productId)?.Select(x => x.Body).FirstOrDefault();
                if (transactionBody != null)
                {
                    lastPrice = transactionBody.Price;
                    batchNumber = transactionBody.BatchNumber;
                    discount = transactionBody.Discount;
                    break;
                }
            }
            return lastPrice;
        }


    }
}
