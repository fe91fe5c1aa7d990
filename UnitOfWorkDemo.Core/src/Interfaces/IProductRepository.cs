/*
 * Extends the generic ProductEntity repository with a company-scoped lookup, saving a product
 * together with its codes, batch numbers and category, and listing codes by transaction type. The
 * saving methods take a ProductListEntity rather than a ProductEntity and report success as a
 * bool.
 */
using EntityLayer;
using EntityLayer.TableEntity;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UnitOfWorkDemo.Core.Interfaces;

namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface IProductRepository : IGenericRepository<ProductEntity>
    {
        Task<ProductEntity> GetById(string id,string companyId);
        /// <summary>
        /// Category and subcategory default to null, so codes can be saved without them; the
        /// WithCategory methods have no defaults, so both arguments must be passed to them.
        /// </summary>
        Task<bool> AddProductWithCodes(ProductListEntity product,List<ProductCodeEntity>productCodes, ProductCategoryEntity productCategoryEntity=null, ProductSubCategoryEntity productSubCategoryEntity = null);
        /// <summary>
        /// The NBatch variants take a BatchNumberEntity list in addition to the code list.
        /// </summary>
        Task<bool> AddProductWithCodesNBatch(ProductListEntity product,List<ProductCodeEntity>productCodeEntities,List< BatchNumberEntity >batchNumberEntities, ProductCategoryEntity productCategoryEntity=null, ProductSubCategoryEntity productSubCategoryEntity = null);
        Task<bool> AddProductWithCategory(ProductListEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity);
        Task<bool> ModifyProductWithCodes(ProductListEntity product, List<ProductCodeEntity> productCodes, ProductCategoryEntity productCategoryEntity = null, ProductSubCategoryEntity productSubCategoryEntity = null);

        Task<bool> ModifyProductWithCodesNBatchNumber(ProductListEntity product, List<ProductCodeEntity> productCodes,List<BatchNumberEntity>batchNumberEntities, ProductCategoryEntity productCategoryEntity = null, ProductSubCategoryEntity productSubCategoryEntity = null);
        Task<bool> ModifyProductWithCategory(ProductListEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity);
        /// <summary>
        /// Filters ProductCodeEntity rows rather than products, and also takes a
        /// CommonLib.TransactionType.
        /// </summary>
        Task<List<ProductCodeEntity>> ProductsWithCodeAndType(Expression<Func<ProductCodeEntity, bool>> condition,CommonLib.TransactionType transactionType);
    }
}
