using System.Linq.Expressions;
using EntityLayer;

namespace DataLayer
{
    public static class TransactionProvider
    {
        /// <summary>
        /// Removes the matching heads with their bodies and documents. averagePrices, when given,
        /// holds the average cost price each product keeps afterwards, by product id.
        /// </summary>
        public static bool RemoveTransaction(Expression<Func<TransactionHeadEntity, bool>> where, Dictionary<string, decimal> averagePrices)
        {
            return TableProvider<TransactionHeadEntity>.Save(context =>
            {
                var heads = context.TransactionHeads.Where(where).ToList();
                var ids = heads.Select(x => x.Id).ToList();
                context.TransactionBodies.RemoveRange(context.TransactionBodies.Where(x => ids.Contains(x.TransactionId)));
                context.TransactionDocuments.RemoveRange(context.TransactionDocuments.Where(x => ids.Contains(x.TransactionHeadEntityId)));
                context.TransactionHeads.RemoveRange(heads);
                var productIds = averagePrices?.Keys.ToList() ?? new List<string>();
                foreach (var product in context.Products.Where(x => productIds.Contains(x.Id)))
                    product.AverageCostPrice = averagePrices[product.Id];
            });
        }
    }
}
