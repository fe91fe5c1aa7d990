/*
 * Returns the last purchase price for one batch of a product with a partner, and its discount
 * through an out parameter. Purchase-type heads are scanned newest first, by InvoiceDate, for a
 * line matching both product id and batch number. Only if none matched are they scanned by Date
 * for a line matching product name and batch number. The price comes back unrounded, or 0 when
 * nothing matched.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class LastPurchasePriceByBatchNumber
    {
        private readonly IManageTransactions _manageTransactions;

        public LastPurchasePriceByBatchNumber(IManageTransactions manageTransactions)
        {
            _manageTransactions = manageTransactions;
        }

        public decimal GetLastPurchasePrice(string productId, string productName, string batchNumber, string partnerId, out decimal discount)
        {
            decimal? lastPrice = 0;
            var isCustomer = true;
            var isDealer = true;
            var headList = _manageTransactions.ListHead(partnerId, isCustomer, isDealer, AccountType.Both);
            lastPrice = GetLastPriceByProductId(productId, headList, batchNumber, out discount);
            // The name search yields only a price, so discount stays at the 0 given by the id
            // search when the fallback is used.
            lastPrice = lastPrice == null ? GetLastPriceByProductName(productName, headList, batchNumber) : lastPrice;
            return lastPrice ?? 0;
        }

        private decimal? GetLastPriceByProductName(string productName, List<TransactionHeadListEntity> headList, string batchNumber)
        {
            decimal? lastPrice = null;
            TransactionBodyEntity? transactionBody = null;
            foreach (var head in headList.Where(x => x.Head.TransactionType == TransactionType.Purchase).OrderByDescending(x => x.Head.Date))
            {
                // The batch comparison is exact string equality, so a batch number differing only
                // in case or spacing does not match.
                transactionBody = (_manageTransactions.ListBody(head.Head.Id))?.Where(x => x.Product != null && x.Product.Name == productName && x.Body.BatchNumber == batchNumber)?.Select(x => x.Body).FirstOrDefault();
                if (transactionBody != null)
                {
                    lastPrice = transactionBody.Price;
                    batchNumber = transactionBody.BatchNumber;
                    break;
                }
            }
            return lastPrice;
        }

        private decimal? GetLastPriceByProductId(string productId, List<TransactionHeadListEntity> headList, string batchNumber, out decimal discount)
        {
            TransactionBodyEntity? transactionBody = null;
            decimal? lastPrice = null;
            discount = 0;
            // A head with a later InvoiceDate is checked first even if its Date is earlier, so the
            // two searches can rank the same heads differently.
            foreach (var head in headList.Where(x => x.Head.TransactionType == TransactionType.Purchase).OrderByDescending(x => x.Head.InvoiceDate))
            {
                transactionBody = (_manageTransactions.ListBody(head.Head.Id))?.Where(x => x.Product != null && x.Product.Id == productId && x.Body.BatchNumber == batchNumber)?.Select(x => x.Body).FirstOrDefault();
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
