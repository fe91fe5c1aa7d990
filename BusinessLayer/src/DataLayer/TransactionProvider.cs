/*
 * Saves, removes and reads transactions made of a head, its body rows, each row's product codes
 * and its documents. A save or a removal runs in one TableProvider.Save, so all its changes share
 * one context and one SaveChanges; if anything throws, nothing is written, the error is logged and
 * false comes back. Both paths go through RemoveBodies, which undoes what the old rows did to the
 * product codes. A save therefore undoes the old rows and then applies the new ones. The list
 * methods read untracked rows and join partners, products and codes in memory.
 */
using System.Linq.Expressions;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using Microsoft.EntityFrameworkCore;

namespace DataLayer
{
    public static class TransactionProvider
    {
        /// <summary>
        /// Removes the matching heads with their bodies, product codes and documents. averagePrices,
        /// when given, holds the average cost price each product keeps afterwards, by product id.
        /// A sale's codes are unsold again and a purchase's codes leave the product.
        /// </summary>
        public static bool RemoveTransaction(Expression<Func<TransactionHeadEntity, bool>> where, Dictionary<string, decimal> averagePrices)
        {
            return TableProvider<TransactionHeadEntity>.Save(context =>
            {
                // The heads are loaded tracked so RemoveRange can delete them.
                var heads = context.TransactionHeads.Where(where).ToList();
                var ids = heads.Select(x => x.Id).ToList();
                // The rows are undone before the heads go, while their product codes can still be
                // found by the rows' product ids.
                RemoveBodies(context, ids);
                context.TransactionDocuments.RemoveRange(context.TransactionDocuments.Where(x => ids.Contains(x.TransactionHeadEntityId)));
                context.TransactionHeads.RemoveRange(heads);
                // A null averagePrices updates no product.
                var productIds = averagePrices?.Keys.ToList() ?? new List<string>();
                // Only stored products whose ids are keys change; a key with no product is
                // ignored. With {"P1": 12.5}, product P1 ends with an AverageCostPrice of 12.5.
                foreach (var product in context.Products.Where(x => productIds.Contains(x.Id)))
                    product.AverageCostPrice = averagePrices[product.Id];
            });
        }

        /// <summary>
        /// Stores the head and puts the given rows in place of the ones it had, with their product
        /// codes: a code bought becomes the product's unsold code, a code sold is marked sold. A
        /// row's batch number that the product lacks is added to its batch numbers.
        /// </summary>
        public static bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionBodyListEntity> body)
        {
            return TableProvider<TransactionHeadEntity>.Save(context =>
            {
                // Checked before the rows are removed, to choose between Update and Add for the
                // head.
                bool stored = context.TransactionHeads.Any(x => x.Id == head.Id);
                // For a new head this finds no rows; for a stored one the old rows are undone and
                // marked Deleted.
                RemoveBodies(context, new List<string> { head.Id });
                if (stored) context.TransactionHeads.Update(head); else context.TransactionHeads.Add(head);
                foreach (var row in body)
                {
                    // A row whose Id matches a row just marked Deleted is already tracked, so
                    // adding a second instance with that key would fail. Its values are copied
                    // onto the tracked row instead, and the delete becomes an update. When rows B1
                    // and B2 are saved again as B1 and B3, B1 is updated, B3 is added and B2 stays
                    // deleted.
                    var removed = context.ChangeTracker.Entries<TransactionBodyEntity>().Select(x => x.Entity).FirstOrDefault(x => x.Id == row.Body.Id);
                    if (removed == null)
                        context.TransactionBodies.Add(row.Body);
                    else
                    {
                        context.Entry(removed).CurrentValues.SetValues(row.Body);
                        context.Entry(removed).State = EntityState.Modified;
                    }
                    AddBatchNumber(context, row.Body);
                    // SetValues ran before AddBatchNumber set the id, so the tracked row gets it
                    // here.
                    if (removed != null) removed.BatchNumberId = row.Body.BatchNumberId;
                    // A row with null codes adds no code.
                    foreach (var code in row.ProductCode ?? new List<TransactionProductCodeEntity>())
                    {
                        // Each code gets a new link row that carries the head's type; RemoveBodies
                        // later reads that type to undo it.
                        context.TransactionProductCodes.Add(new TransactionProductCodeEntity
                        {
                            Id = Guid.NewGuid().ToString(), ProductCodeId = code.ProductCodeId, ProductCode = code.ProductCode,
                            TransactionBodyId = row.Body.Id, TransactionType = head.TransactionType, CompanyId = head.CompanyId
                        });
                        var productCode = FindCode(context, row.Body.ProductId, code.ProductCode);
                        // A code that RemoveBodies marked Deleted, such as a purchase's code on a
                        // re-save, is kept by setting it Modified; the next step then marks it
                        // unsold again.
                        if (productCode != null && context.Entry(productCode).State == EntityState.Deleted)
                            context.Entry(productCode).State = EntityState.Modified;
                        // Only stock in creates a code; a stock-out code the product lacks creates
                        // nothing.
                        if (productCode == null && IsStockIn(head.TransactionType))
                            context.ProductCodes.Add(new ProductCodeEntity { Id = Guid.NewGuid().ToString(), ProductId = row.Body.ProductId, Code = code.ProductCode, CompanyId = head.CompanyId });
                        else if (productCode != null && (IsStockIn(head.TransactionType) || IsStockOut(head.TransactionType)))
                            productCode.IsSoldOut = IsStockOut(head.TransactionType);
                    }
                }
            });
        }

        /// <summary>
        /// Local finds codes added earlier in this same save that the database doesn't hold yet.
        /// Failing that, the database query returns a code this context already tracks as that same
        /// instance, in whatever state it has.
        /// </summary>
        private static ProductCodeEntity FindCode(SuperInventoryContext context, string productId, string code)
        {
            return context.ProductCodes.Local.FirstOrDefault(x => x.ProductId == productId && x.Code == code)
                ?? context.ProductCodes.FirstOrDefault(x => x.ProductId == productId && x.Code == code);
        }

        /// <summary>
        /// Sales and purchase returns send goods out.
        /// </summary>
        public static bool IsStockOut(TransactionType transactionType) => transactionType == TransactionType.Sale || transactionType == TransactionType.PurchaseReturn;

        /// <summary>
        /// Purchases and sale returns bring goods in.
        /// </summary>
        public static bool IsStockIn(TransactionType transactionType) => transactionType == TransactionType.Purchase || transactionType == TransactionType.SaleReturn;

        /// <summary>
        /// Looking in Local first lets two rows with the same new batch number in one save share
        /// one batch.
        /// </summary>
        private static void AddBatchNumber(SuperInventoryContext context, TransactionBodyEntity body)
        {
            // Without a batch number or product, BatchNumberId is left as it was.
            if (string.IsNullOrEmpty(body.BatchNumber) || string.IsNullOrEmpty(body.ProductId)) return;
            var batch = context.BatchNumbers.Local.FirstOrDefault(x => x.ProductId == body.ProductId && x.BatchNo == body.BatchNumber)
                ?? context.BatchNumbers.FirstOrDefault(x => x.ProductId == body.ProductId && x.BatchNo == body.BatchNumber);
            if (batch == null)
            {
                // A new batch takes the row's Price as both its purchase and its sale price.
                batch = new BatchNumberEntity { Id = Guid.NewGuid().ToString(), ProductId = body.ProductId, BatchNo = body.BatchNumber, CompanyId = body.CompanyId, ExpiryDate = body.ExpiryDate, MFGDate = body.MFGDate, PurchasePrice = body.Price, SalePrice = body.Price, MRP = body.MRP };
                context.BatchNumbers.Add(batch);
            }
            body.BatchNumberId = batch.Id;
        }

        /// <summary>
        /// Takes back what the heads' rows did to the product codes, then removes the rows.
        /// </summary>
        private static void RemoveBodies(SuperInventoryContext context, List<string> headIds)
        {
            // Loaded tracked so they can be removed and matched by Id in AddOrModifyTransaction.
            var bodies = context.TransactionBodies.Where(x => headIds.Contains(x.TransactionId)).ToList();
            var bodyIds = bodies.Select(x => x.Id).ToList();
            var codes = context.TransactionProductCodes.Where(x => bodyIds.Contains(x.TransactionBodyId)).ToList();
            foreach (var code in codes)
            {
                // First always finds a row, because the codes were selected by these rows' ids.
                var productId = bodies.First(x => x.Id == code.TransactionBodyId).ProductId;
                var productCode = FindCode(context, productId, code.ProductCode);
                // A code the product no longer has is skipped, but its link row is still removed.
                if (productCode == null) continue;
                // The type comes from the link row, so the undo follows the type the code was
                // saved with.
                if (IsStockIn(code.TransactionType)) context.ProductCodes.Remove(productCode);
                else if (IsStockOut(code.TransactionType)) productCode.IsSoldOut = false;
            }
            context.TransactionProductCodes.RemoveRange(codes);
            context.TransactionBodies.RemoveRange(bodies);
        }

        /// <summary>
        /// The matching heads, each with its partner when the partner is stored.
        /// </summary>
        public static List<TransactionHeadListEntity> ListHead(Expression<Func<TransactionHeadEntity, bool>> where)
        {
            using var context = SuperInventoryContext.Create();
            var heads = context.TransactionHeads.AsNoTracking().Where(where).ToList();
            // One query fetches the partners of all the heads.
            var partnerIds = heads.Select(x => x.PartnerId).Distinct().ToList();
            var partners = context.Partners.AsNoTracking().Where(x => partnerIds.Contains(x.Id)).ToList();
            // A head whose partner isn't stored gets a null partner; PartyName is copied from the
            // head.
            return heads.Select(x => new TransactionHeadListEntity(x, partners.FirstOrDefault(p => p.Id == x.PartnerId)) { PartyName = x.PartyName }).ToList();
        }

        /// <summary>
        /// The matching rows in their order, each with its product and product codes.
        /// </summary>
        public static List<TransactionBodyListEntity> ListBody(Expression<Func<TransactionBodyEntity, bool>> where)
        {
            using var context = SuperInventoryContext.Create();
            // The order is applied in memory, and a null Index counts as 0. OrderBy is stable, so
            // Index values null, 2, 1 come back as null, 1, 2, and equal values keep the order
            // they were read in.
            var bodies = context.TransactionBodies.AsNoTracking().Where(where).ToList().OrderBy(x => x.Index ?? 0).ToList();
            var productIds = bodies.Select(x => x.ProductId).Distinct().ToList();
            var products = context.Products.AsNoTracking().Where(x => productIds.Contains(x.Id)).ToList();
            var bodyIds = bodies.Select(x => x.Id).ToList();
            var codes = context.TransactionProductCodes.AsNoTracking().Where(x => bodyIds.Contains(x.TransactionBodyId)).ToList();
            // A row whose product isn't stored gets a null product; ProductCode is an empty list,
            // never null.
            return bodies.Select(x => new TransactionBodyListEntity(x, products.FirstOrDefault(p => p.Id == x.ProductId))
            {
                ProductCode = codes.Where(c => c.TransactionBodyId == x.Id).ToList()
            }).ToList();
        }
    }
}
