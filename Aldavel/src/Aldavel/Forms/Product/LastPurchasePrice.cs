/*
 * Returns the last purchase price paid for a product with a partner, together with its batch
 * number and discount. Only heads of the Purchase type are searched. A match on product id is
 * tried first, ordered by InvoiceDate, and a match on product name follows only if that fails,
 * ordered by Date. In each search the newest qualifying head whose lines contain the product
 * supplies the price from its first matching line.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using PagingControlProject;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class LastPurchasePrice
    {
        private readonly IManageTransactions _manageTransactions;

        public LastPurchasePrice(IManageTransactions manageTransactions)
        {
            _manageTransactions = manageTransactions;
        }

        public decimal GetLastPurchasePrice(string productId, string productName, out string batchNumber, string partnerId, out decimal discount)
        {
            decimal? lastPrice = 0;
            var isCustomer = true;
            var isDealer = true;
            // Unlike the sales lookup, both the customer and dealer flags are passed as true and
            // no date range is given.
            var headList = _manageTransactions.ListHead(partnerId, isCustomer, isDealer, AccountType.Both);

            lastPrice = GetLastPriceByProductId(productId, headList, out batchNumber, out discount);
            // On the name fallback batchNumber is reassigned, but discount keeps the 0 set by the
            // id search.
            lastPrice = lastPrice == null ? GetLastPriceByProductName(productName, headList, out batchNumber) : lastPrice;

            // The price is returned unrounded, and 0 when neither search matched, so a caller
            // cannot tell a miss from a real zero price.
            return lastPrice ?? 0;
        }

        private decimal? GetLastPriceByProductName(string productName, List<TransactionHeadListEntity> headList, out string batchNumber)
        {
            decimal? lastPrice = null;
            TransactionBodyEntity? transactionBody = null;
            batchNumber = null;
            foreach (var head in headList.Where(x => x.Head.TransactionType == TransactionType.Purchase).OrderByDescending(x => x.Head.Date))
            {
                transactionBody = _manageTransactions.ListBody(head.Head.Id)?.Where(x => x.Product != null && x.Product.Name == productName)?.Select(x => x.Body).FirstOrDefault();
                if (transactionBody != null)
                {
                    lastPrice = transactionBody.Price;
                    batchNumber = transactionBody.BatchNumber;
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
            foreach (var head in headList.Where(x => x.Head.TransactionType == TransactionType.Purchase)
                .OrderByDescending(x => x.Head.InvoiceDate))
            {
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
