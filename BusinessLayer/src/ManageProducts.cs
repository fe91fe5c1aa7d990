/*
 * Reads and writes products, with every product read going through Rows. Rows joins the caller's
 * filter to a company and client visibility filter built from CommonInfo on each call. List turns
 * rows into ProductListEntity rows with their category name. Batches expands products into one row
 * per batch, taken from the batch table or the product's own BatchNumber. Batch and code lookups
 * first collect product ids from the batch or code table and then filter visible products by those
 * ids. All paging, sorting and counting happens in memory on the loaded lists. New and modified
 * products meet in Save, which fills in missing Ids and ties the category, sub-category, codes and
 * batches to the product. It then writes them all inside one TableProvider<ProductEntity>.Save
 * callback.
 */
using System.Linq.Expressions;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;
using PagingControlProject;

namespace BusinessLayer
{
    /// <summary>
    /// Products in the local database. A product row may carry one batch of its own (BatchNumber)
    /// and more batches and product codes in their tables, tied by ProductId. With
    /// IsSeparateProductsForEveryCompany a company sees its own products and the shared ones (empty
    /// CompanyId); without, every product. With a client selected (CommonInfo.ClientId), only its
    /// products and those of no client. Names and search text match ignoring case.
    /// </summary>
    public class ManageProducts : IManageProducts
    {
        /// <summary>
        /// Source of the categories whose names List adds, and target of the category methods this
        /// class passes on.
        /// </summary>
        private readonly ManageProductsCategories _categories = new ManageProductsCategories();

        internal static List<ProductEntity> Rows(Expression<Func<ProductEntity, bool>> where)
        {
            // A null companyId lifts the company restriction when products are not kept per
            // company.
            string companyId = Common.CommonInfo.IsSeparateProductsForEveryCompany ? Convert.ToString(new CommonFuncDI().GetSelectedCompanyId()) : null;
            // Guid.Empty counts as no client selected.
            Guid? clientId = Common.CommonInfo.ClientId == Guid.Empty ? null : Common.CommonInfo.ClientId;
            // Rows with a null or empty CompanyId or ClientId pass under any selection, so shared
            // products stay visible everywhere.
            Expression<Func<ProductEntity, bool>> company = p => (companyId == null || p.CompanyId == companyId || p.CompanyId == null || p.CompanyId == "")
                && (clientId == null || p.ClientId == null || p.ClientId == Guid.Empty || p.ClientId == clientId);
            var product = where.Parameters[0];
            // Expression.Invoke applies the visibility lambda to the caller's parameter, so the
            // filter sent to ProductProvider is one lambda over one parameter.
            return ProductProvider.List(Expression.Lambda<Func<ProductEntity, bool>>(Expression.AndAlso(Expression.Invoke(company, product), where.Body), product));
        }

        /// <summary>
        /// The rows as list rows, with their category's name.
        /// </summary>
        private List<ProductListEntity> List(Expression<Func<ProductEntity, bool>> where)
        {
            // Every category is loaded on each call and keyed by Id, so category Ids must be
            // unique for ToDictionary to succeed.
            var categories = _categories.ListProductCategories().ToDictionary(c => c.Id, c => c.Category);
            // A null CategoryId, or one with no loaded category, gives a null Category name.
            return Rows(where).Select(p => new ProductListEntity(p) { Category = p.CategoryId == null ? null : categories.GetValueOrDefault(p.CategoryId) }).ToList();
        }

        private static List<ProductListEntity> Page(IEnumerable<ProductListEntity> rows, int startingIndex, int numberOfRecords, object sortData)
        {
            var sort = sortData as SortData;
            // The sort column is found by reflection on ProductListEntity. A ColumnName that names
            // no property, or no SortData, falls back to Name.
            var property = typeof(ProductListEntity).GetProperty(sort?.ColumnName ?? "Name") ?? typeof(ProductListEntity).GetProperty("Name");
            // Anything but Descending, including no SortData, sorts ascending.
            var sorted = sort?.ListSortDirection == System.ComponentModel.ListSortDirection.Descending ? rows.OrderByDescending(property.GetValue) : rows.OrderBy(property.GetValue);
            return sorted.Skip(startingIndex).Take(numberOfRecords).ToList();
        }

        /// <summary>
        /// Null becomes "", so a missing search text matches every name through Contains.
        /// </summary>
        private static string Lower(string text) => (text ?? "").Trim().ToLower();

        /// <summary>
        /// One row per batch of each product: the batches of its table, else its own batch.
        /// </summary>
        private static List<ProductBatchNumberListEntity> Batches(List<ProductEntity> products)
        {
            var ids = products.Select(p => p.Id).ToList();
            // One batch query covers all the given products. The lookup yields an empty group for
            // a product with no batch rows, which picks the fallback below.
            var batches = BatchNumberProvider.List(b => ids.Contains(b.ProductId)).ToLookup(b => b.ProductId);
            // A product with table batches gives one row per batch, and its own BatchNumber is
            // left out. A batch without an expiry date takes the product's. Every row repeats the
            // product's RemainingQuantity, so a product with two table batches gives two rows with
            // the same quantity.
            return products.SelectMany(p => batches[p.Id].Any()
                ? batches[p.Id].Select(b => new ProductBatchNumberListEntity { BatchNumberId = b.Id, ProductId = p.Id, Name = p.Name, BatchNumber = b.BatchNo, ExpiryDate = b.ExpiryDate ?? p.ExpiryDate, RemainingQuantity = p.RemainingQuantity })
                : new[] { new ProductBatchNumberListEntity { ProductId = p.Id, Name = p.Name, BatchNumber = p.BatchNumber, ExpiryDate = p.ExpiryDate, RemainingQuantity = p.RemainingQuantity } }).ToList();
        }

        private static List<ProductBatchNumberListEntity> PageBatches(List<ProductEntity> products, int startingIndex, int numberOfRecords)
        {
            // Sorted by name, then batch number, before paging, so pages stay stable across calls.
            return Batches(products).OrderBy(b => b.Name).ThenBy(b => b.BatchNumber).Skip(startingIndex).Take(numberOfRecords).ToList();
        }

        /// <summary>
        /// The ids of the products that hold the batch in the batch table.
        /// </summary>
        private static List<string> ProductIdsWithBatch(string batchNumber) => BatchNumberProvider.List(b => b.BatchNo == batchNumber).Select(b => b.ProductId).ToList();

        public List<ProductBatchNumberListEntity> ListProductsWithOutQuantity(string categoryId, string subCategoryId, string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            string text = Lower(searchText);
            // A null categoryId or subCategoryId drops that condition, and each product becomes as
            // many rows as it has batches.
            return PageBatches(Rows(p => p.Name.ToLower().Contains(text) && (categoryId == null || p.CategoryId == categoryId) && (subCategoryId == null || p.SubCategoryId == subCategoryId)), startIndex, numberOfRecords);
        }

        public List<ProductListEntity> IsProductAlreadyExistByNameOnly(string productId, string name, string categoryId, string subcategoryId)
        {
            string text = Lower(name);
            // Category and sub-category are compared by plain equality, so a null argument matches
            // only products with a null id there.
            return List(p => p.Id != productId && p.Name.ToLower() == text && p.CategoryId == categoryId && p.SubCategoryId == subcategoryId);
        }

        /// <summary>
        /// A null categoryId gives every visible product.
        /// </summary>
        public List<ProductListEntity> ListProductsById(string categoryId = null) => List(p => categoryId == null || p.CategoryId == categoryId);

        /// <summary>
        /// True when another product has the code, as its own or in the product code table.
        /// </summary>
        public bool IsProductCodeAlreadyExist(string productCode, string id)
        {
            // The code table is searched without the visibility filter, so a code held there by
            // another company's product also counts.
            return Rows(p => p.Id != id && p.Code == productCode).Count > 0 || ProductCodeProvider.List(c => c.ProductId != id && c.Code == productCode).Count > 0;
        }

        public List<ProductListEntity> ListProducts(string searchText)
        {
            string text = Lower(searchText);
            return List(p => p.Name.ToLower().Contains(text));
        }

        public List<ProductListEntity> GetProductByBatchNumber(string productId, string batchNumber)
        {
            var ids = ProductIdsWithBatch(batchNumber);
            // The product must be visible and either carry the batch itself or be tied to it in
            // the batch table.
            return List(p => p.Id == productId && (p.BatchNumber == batchNumber || ids.Contains(p.Id)));
        }

        public List<ProductListEntity> GetProductByNameNBatchNumber(string productName, string batchNumber, bool extactMatch = true)
        {
            string text = Lower(productName);
            var ids = ProductIdsWithBatch(batchNumber);
            // With extactMatch false the name only has to contain the text.
            return List(p => (extactMatch ? p.Name.ToLower() == text : p.Name.ToLower().Contains(text)) && (p.BatchNumber == batchNumber || ids.Contains(p.Id)));
        }

        public ProductListEntity GetProductByAlias(string productAlias)
        {
            string text = Lower(productAlias);
            // The first visible product with that alias, ignoring case, or null when none has it.
            return List(p => p.Alias.ToLower() == text).FirstOrDefault();
        }

        /// <summary>
        /// The product whose own code or product code it is; a sale takes only a code not yet sold.
        /// </summary>
        public List<ProductListEntity> GetProductByCode(string productCode, TransactionType transactionType)
        {
            bool unsoldOnly = transactionType == TransactionType.Sale;
            // For a sale, sold-out entries of the code table are skipped. A product's own Code
            // still matches whatever the transaction type.
            var ids = ProductCodeProvider.List(c => c.Code == productCode && (!unsoldOnly || !c.IsSoldOut)).Select(c => c.ProductId).ToList();
            return List(p => p.Code == productCode || ids.Contains(p.Id));
        }

        public List<ProductListEntity> GetProductByCode(string productId, string productCode)
        {
            // Only the code table is consulted here, not the product's own Code; a missing pair
            // gives an empty list.
            if (ProductCodeProvider.List(c => c.ProductId == productId && c.Code == productCode).Count == 0)
                return new List<ProductListEntity>();
            return GetProductById(productId);
        }

        public List<ProductListEntity> GetProductById(string productId) => List(p => p.Id == productId);

        public Task<List<ProductListEntity>> GetProductByIdAsync(string productId) => Task.Run(() => GetProductById(productId));

        public List<ProductBatchNumberListEntity> GetProductByName(string name, int startingIndex, int numberOfRecords, object sortData)
        {
            string text = Lower(name);
            // Pages the batch rows of the matching products, not the products themselves.
            return PageBatches(Rows(p => p.Name.ToLower().Contains(text)), startingIndex, numberOfRecords);
        }

        /// <summary>
        /// The first ten batches of the product rows that match every given value.
        /// </summary>
        public List<ProductBatchNumberListEntity> GetProductByNameAndSalePrice(string name, string HSNCode, decimal salePrice, decimal purchasePrice, decimal discount, decimal openingStocek, object sortData, string code, string categoryId)
        {
            string text = Lower(name);
            // Every value must match exactly, with a null OpeningStock compared as 0; at most ten
            // batch rows come back.
            return PageBatches(Rows(p => p.Name.ToLower() == text && p.HSNCode == HSNCode && p.SellPriceA == salePrice && p.CostPrice == purchasePrice
                && p.Discount == discount && (p.OpeningStock ?? 0) == openingStocek && p.Code == code && p.CategoryId == categoryId), 0, 10);
        }

        /// <summary>
        /// The batches of the products of that name.
        /// </summary>
        public int GeBatchNumberCount(string name, string productId, int startingIndex, int numberOfRecords, object sortData)
        {
            string text = Lower(name);
            // Counts batch rows across all visible products of that exact name. A product with
            // three table batches and one without any add up to four.
            return Batches(Rows(p => p.Name.ToLower() == text)).Count;
        }

        public bool IsMoreThanOneProductExistBySameName(string name, object sortData)
        {
            string text = Lower(name);
            // True only when at least two visible rows share the name, ignoring case.
            return Rows(p => p.Name.ToLower() == text).Count > 1;
        }

        public List<ProductListEntity> GetProductByBatchNumber(string batchNumber)
        {
            var ids = ProductIdsWithBatch(batchNumber);
            return List(p => p.BatchNumber == batchNumber || ids.Contains(p.Id));
        }

        public List<ProductListEntity> IsProductAlreadyExist(string productId, string batchNumber)
        {
            var ids = ProductIdsWithBatch(batchNumber);
            // Leaves out productId, so a product does not match its own batch.
            return List(p => p.Id != productId && (p.BatchNumber == batchNumber || ids.Contains(p.Id)));
        }

        public List<ProductListEntity> IsProductAlreadyExistByName(string productId, string name)
        {
            string text = Lower(name);
            return List(p => p.Id != productId && p.Name.ToLower() == text);
        }

        public List<ProductListEntity> IsProductAlreadyExistByName(string productId, string name, string batchNumber, string categoryId, string subcategoryId)
        {
            // Narrows the name matches by the list row's BatchNumber; batch-table entries are not
            // consulted in this step.
            return IsProductAlreadyExistByNameOnly(productId, name, categoryId, subcategoryId).Where(p => p.BatchNumber == batchNumber).ToList();
        }

        public bool NewProduct(ProductListEntity product) => NewProduct(product, null, null, null, null);

        public bool NewProduct(ProductListEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity)
        {
            return NewProduct(product, null, null, productCategoryEntity, productSubCategoryEntity);
        }

        /// <summary>
        /// Saves the product with its codes and batches, and its category and sub-category when
        /// given (added when new, else updated), all at once. A product without an Id gets one.
        /// </summary>
        public bool NewProduct(ProductListEntity product, List<ProductCodeEntity> listProductCodes, List<BatchNumberEntity> listBatchNumbers = null, ProductCategoryEntity productCategoryEntity = null, ProductSubCategoryEntity productSubCategoryEntity = null)
        {
            // Called with the selected company's id as a string before the Id and creation time
            // are filled in.
            API.ManageProductsAPI.UpdateCommonProperties(product, Convert.ToString(new CommonFuncDI().GetSelectedCompanyId()));
            // A product that already has a creation time keeps it.
            product.CreatedTime ??= DateTime.Now;
            // An Id of "0" counts as unset, like an empty one.
            if (string.IsNullOrEmpty(product.Id) || product.Id == "0")
                product.Id = Guid.NewGuid().ToString();
            // isNew true makes Save add the product row instead of updating it.
            return Save(ProductProvider.ConvertToProduct(product), true, listProductCodes, listBatchNumbers, productCategoryEntity, productSubCategoryEntity);
        }

        /// <summary>
        /// Loads every visible row; in LINQ ordering a null CreatedTime sorts first, so such rows
        /// are picked only when no row has a time.
        /// </summary>
        public ProductEntity GetLastProduct() => Rows(p => true).OrderBy(p => p.CreatedTime).LastOrDefault();

        /// <summary>
        /// Removes the product with its codes and batches.
        /// </summary>
        public bool DeleteProduct(ProductListEntity product)
        {
            // Codes and batches tied to the Id are removed together with the product row in one
            // callback. These removals match on Id alone, without the visibility filter.
            return TableProvider<ProductEntity>.Save(context =>
            {
                context.ProductCodes.RemoveRange(context.ProductCodes.Where(c => c.ProductId == product.Id));
                context.BatchNumbers.RemoveRange(context.BatchNumbers.Where(b => b.ProductId == product.Id));
                context.Products.RemoveRange(context.Products.Where(p => p.Id == product.Id));
            });
        }

        public bool RemoveAll() => ProductProvider.RemoveAll();

        public bool ModifyProduct(ProductListEntity product) => ModifyProduct(product, null, null, null, null);

        /// <summary>
        /// Works on the ProductEntity as given, with no conversion from a list row.
        /// </summary>
        public bool ModifyProduct(ProductEntity product) => Modify(product, null, null, null, null);

        public bool ModifyProduct(ProductListEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity)
        {
            return ModifyProduct(product, null, null, productCategoryEntity, productSubCategoryEntity);
        }

        public bool ModifyProduct(ProductEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity)
        {
            return Modify(product, null, null, productCategoryEntity, productSubCategoryEntity);
        }

        /// <summary>
        /// Saves the product; the given codes and batches are added or updated, the others kept.
        /// </summary>
        public bool ModifyProduct(ProductListEntity product, List<ProductCodeEntity> productCodeList, List<BatchNumberEntity> batchNumberList = null, ProductCategoryEntity productCategoryEntity = null, ProductSubCategoryEntity productSubCategoryEntity = null)
        {
            // Converts the list row to a ProductEntity before stamping and saving it.
            return Modify(ProductProvider.ConvertToProduct(product), productCodeList, batchNumberList, productCategoryEntity, productSubCategoryEntity);
        }

        private static bool Modify(ProductEntity product, List<ProductCodeEntity> codes, List<BatchNumberEntity> batches, ProductCategoryEntity category, ProductSubCategoryEntity subCategory)
        {
            product.IsUpdated = true;
            // Every modify stamps the update time and the user, or the machine name when no user
            // is logged in.
            product.LastUpdatedTime = DateTime.Now;
            product.LastUpdatedBy = Common.CommonInfo.LoggedInUserId ?? Common.CommonInfo.MachineName;
            return Save(product, false, codes, batches, category, subCategory);
        }

        public List<ProductCategoryEntity> ListProductCategories() => _categories.ListProductCategories();
        public bool NewProductCategory(ProductCategoryEntity category) => _categories.NewProductCategory(category);
        public bool DeleteProductCategory(ProductCategoryEntity category) => _categories.DeleteProductCategory(category);
        public bool ModifyProductCategory(ProductCategoryEntity category) => _categories.ModifyProductCategory(category);

        /// <summary>
        /// The products whose name holds the SortData's search text, in its category when it names one.
        /// </summary>
        public int GetTotalProductsCount(object sortData) => Search(sortData).Count;

        public List<ProductListEntity> ListProducts(int startingIndex, int numberOfRecords, object sortData)
        {
            // Loads every match, then sorts and pages it in memory.
            return Page(Search(sortData), startingIndex, numberOfRecords, sortData);
        }

        /// <summary>
        /// One row per product among those whose name holds the search text.
        /// </summary>
        public List<ProductBatchNumberListEntity> ListDistinctProducts(int startingIndex, int numberOfRecords, object sortData)
        {
            string text = Lower((sortData as SortData)?.SearchText);
            // One row per visible product, sorted by name and paged. It uses the product's own
            // BatchNumber only, never the batch table.
            return Rows(p => p.Name.ToLower().Contains(text)).OrderBy(p => p.Name).Skip(startingIndex).Take(numberOfRecords)
                .Select(p => new ProductBatchNumberListEntity { ProductId = p.Id, Name = p.Name, BatchNumber = p.BatchNumber, ExpiryDate = p.ExpiryDate, RemainingQuantity = p.RemainingQuantity }).ToList();
        }

        private List<ProductListEntity> Search(object sortData)
        {
            var sort = sortData as SortData;
            string text = Lower(sort?.SearchText);
            // An empty CategoryId counts as no category.
            string categoryId = string.IsNullOrEmpty(sort?.CategoryId) ? null : sort.CategoryId;
            return List(p => p.Name.ToLower().Contains(text) && (categoryId == null || p.CategoryId == categoryId));
        }

        /// <summary>
        /// Writes the product, and what comes with it, in one save.
        /// </summary>
        private static bool Save(ProductEntity product, bool isNew, List<ProductCodeEntity> codes, List<BatchNumberEntity> batches, ProductCategoryEntity category, ProductSubCategoryEntity subCategory)
        {
            if (category != null)
            {
                // The Id is settled before the callback, so the product can point at a new
                // category before it is written.
                category.Id = string.IsNullOrEmpty(category.Id) || category.Id == "0" ? Guid.NewGuid().ToString() : category.Id;
                // A category without a CompanyId takes the product's.
                category.CompanyId ??= product.CompanyId;
                product.CategoryId = category.Id;
            }
            if (subCategory != null)
            {
                subCategory.Id = string.IsNullOrEmpty(subCategory.Id) || subCategory.Id == "0" ? Guid.NewGuid().ToString() : subCategory.Id;
                // A sub-category without a CategoryId takes the given category's Id; with no
                // category given it stays null.
                subCategory.CategoryId ??= category?.Id;
                subCategory.CompanyId ??= product.CompanyId;
                product.SubCategoryId = subCategory.Id;
            }
            return TableProvider<ProductEntity>.Save(context =>
            {
                // Category and sub-category are upserted first, then the product row is added or
                // updated.
                if (category != null)
                    Upsert(context, category, category.Id);
                if (subCategory != null)
                    Upsert(context, subCategory, subCategory.Id);
                if (isNew)
                    context.Products.Add(product);
                else
                    context.Products.Update(product);
                foreach (var code in codes ?? new List<ProductCodeEntity>())
                {
                    // Each code is tied to this product whatever ProductId it carried, gets an Id
                    // when it has none, and inherits the product's CompanyId when it has none.
                    code.Id = string.IsNullOrEmpty(code.Id) || code.Id == "0" ? Guid.NewGuid().ToString() : code.Id;
                    code.ProductId = product.Id;
                    code.CompanyId ??= product.CompanyId;
                    Upsert(context, code, code.Id);
                }
                foreach (var batch in batches ?? new List<BatchNumberEntity>())
                {
                    // Batches follow the same rules as codes. Entries already stored but missing
                    // from the list are left as they are.
                    batch.Id = string.IsNullOrEmpty(batch.Id) || batch.Id == "0" ? Guid.NewGuid().ToString() : batch.Id;
                    batch.ProductId = product.Id;
                    batch.CompanyId ??= product.CompanyId;
                    Upsert(context, batch, batch.Id);
                }
            });
        }

        private static void Upsert<T>(SuperInventoryContext context, T row, object id) where T : class
        {
            // Find looks among tracked rows and then the database by key. A stored row has the
            // given row's values copied onto it; otherwise the given row is added as new.
            var stored = context.Set<T>().Find(id);
            if (stored == null)
                context.Set<T>().Add(row);
            else
                context.Entry(stored).CurrentValues.SetValues(row);
        }
    }
}
