/*
 * Finds the last price and discount a partner got for one batch of a product. GetLastPrice loads
 * all of the partner's heads with no date limit and scans them newest first. It first looks for a
 * body line whose product id and batch number both match, then for a line whose product name and
 * batch number match. Each search builds its own LastPriceReturn, with Price 0 and Discount 0 when
 * no line matched, and the batch number passed in comes back unchanged either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class LastPriceByBatchNumber
    {
        private readonly IManageTransactions _manageTransactions;

        public LastPriceByBatchNumber(IManageTransactions manageTransactions)
        {
            _manageTransactions = manageTransactions;
        }

        public async Task<LastPriceReturn> GetLastPrice(string productId, string productName, string batchNumber, string partnerId)
        {
            var isCustomer = true;
            var isDealer = false;

            var headList = _manageTransactions.ListHead(partnerId, isCustomer, isDealer, AccountType.Both);
            LastPriceReturn lastPriceData = await GetLastPriceByProductId(productId, headList, batchNumber);
            if (lastPriceData == null)
            {
                lastPriceData = await GetLastPriceByProductName(productName, headList, batchNumber);
            }
            return lastPriceData;
        }

        private async Task<LastPriceReturn> GetLastPriceByProductName(string productName, List<TransactionHeadListEntity> headList, string batchNumber)
        {
            decimal? lastPrice = null;
            TransactionBodyEntity? transactionBody = null;
            decimal discount = 0;
            // The newest head by Date wins, and within it the first line with the same product
            // name and batch is taken.
            foreach (var head in headList.OrderByDescending(x => x.Head.Date))
            {
                transactionBody = (_manageTransactions.ListBody(head.Head.Id))?.Where(x => x.Product != null && x.Product.Name == productName && x.Body.BatchNumber == batchNumber)?.Select(x => x.Body).FirstOrDefault();
                if (transactionBody != null)
                {
                    lastPrice = transactionBody.Price;
                    batchNumber = transactionBody.BatchNumber;
                    discount = transactionBody.Discount;
                    break;
                }
            }
            // Price is rounded to two places with to-even rounding, so 7.125 becomes 7.12.
            return new LastPriceReturn
            {
                Price = Math.Round(lastPrice ?? 0, 2),
                BatchNumber = batchNumber,
                Discount = discount
            };
        }
        private async Task<LastPriceReturn> GetLastPriceByProductId(string productId, List<TransactionHeadListEntity> headList, string batchNumber)
        {
            TransactionBodyEntity? transactionBody = null;
            decimal? lastPrice = null;
            decimal discount = 0;
            foreach (var head in headList.OrderByDescending(x => x.Head.Date))
            {
                // Each head's body lines are awaited one head at a time, so the cost grows with
                // the number of heads scanned before a match.
                transactionBody = (await _manageTransactions.ListBodyAsync(head.Head.Id))?.Where(x => x.Product != null && x.Product.Id == productId && x.Body.BatchNumber == batchNumber)?.Select(x => x.Body).FirstOrDefault();
                if (transactionBody != null)
                {
                    lastPrice = transactionBody.Price;
                    batchNumber = transactionBody.BatchNumber;
                    discount = transactionBody.Discount;
                    break;
                }
            }
            return new LastPriceReturn { Price = Math.Round(lastPrice ?? 0, 2), BatchNumber = batchNumber, Discount = discount };
        }
    }
}
