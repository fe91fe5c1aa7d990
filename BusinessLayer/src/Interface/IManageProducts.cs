/*
 * Declares product management: listings with and without remaining quantity, lookups by id, name,
 * alias, code or batch number, existence and duplicate checks, counts, and create, modify and
 * delete. Several create and modify overloads also carry category, subcategory, product-code and
 * batch-number data. Category create, list, modify and delete are declared here as well. Paged
 * calls take a start index, a record count and sortData typed as object. Most existence checks
 * return lists rather than bools, so callers inspect the result themselves.
 */
using EntityLayer;
using System.Collections.Generic;
using EntityLayer.TableEntity;
using CommonLib;
using EntityLayer.ListEntity;
using System.Threading.Tasks;

namespace BusinessLayer.Interface
{
    public interface IManageProducts
    {
        List<ProductBatchNumberListEntity> ListProductsWithOutQuantity(string categoryId, string subCategoryId, string searchText, int startIndex, int numberOfRecords, object sortData);
        List<ProductListEntity> IsProductAlreadyExistByNameOnly(string productId, string name, string categoryId, string subcategoryId);
        List<ProductListEntity> ListProductsById(string categoryId = null);
        bool IsProductCodeAlreadyExist(string productCode, string id);
        List<ProductListEntity> ListProducts(string searchText);
        /// <summary>
        /// Takes the product id first, then the batch number; the one-argument overload further
        /// down takes only a batch number.
        /// </summary>
        List<ProductListEntity> GetProductByBatchNumber(string productId, string batchNumber);
        /// <summary>
        /// extactMatch defaults to true when omitted.
        /// </summary>
        List<ProductListEntity> GetProductByNameNBatchNumber(string productName, string batchNumber, bool extactMatch = true);
        ProductListEntity GetProductByAlias(string productAlias);
        /// <summary>
        /// The two GetProductByCode overloads differ in order and type. This one takes a code and a
        /// TransactionType, the next takes a product id followed by a code, so a call with two
        /// strings binds to the next.
        /// </summary>
        List<ProductListEntity> GetProductByCode(string productCode, TransactionType transactionType);
        List<ProductListEntity> GetProductByCode(string productId, string productCode);
        List<ProductListEntity> GetProductById(string productId);
        Task<List<ProductListEntity>> GetProductByIdAsync(string productId);
        List<ProductBatchNumberListEntity> GetProductByName(string name, int startingIndex, int numberOfRecords, object sortData);
        List<ProductBatchNumberListEntity> GetProductByNameAndSalePrice(string name, string HSNCode, decimal salePrice, decimal purchasePrice, decimal discount, decimal openingStocek, object sortData,string code,string categoryId);
        int GeBatchNumberCount(string name, string productId, int startingIndex, int numberOfRecords, object sortData);
        bool IsMoreThanOneProductExistBySameName(string name, object sortData);
        List<ProductListEntity> GetProductByBatchNumber(string batchNumber);
        List<ProductListEntity> IsProductAlreadyExist(string productId, string batchNumber);
        List<ProductListEntity> IsProductAlreadyExistByName(string productId, string name);
        /// <summary>
        /// The five-argument form adds a batch number, a category id and a subcategory id to the
        /// two-argument check above.
        /// </summary>
        List<ProductListEntity> IsProductAlreadyExistByName(string productId, string name, string batchNumber,string categoryId,string subcategoryId);
        bool NewProduct(ProductListEntity product);
        bool NewProduct(ProductListEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity);
        /// <summary>
        /// Batch numbers, category and subcategory are optional and default to null, so
        /// NewProduct(product, codes) binds here.
        /// </summary>
        bool NewProduct(ProductListEntity product, List<ProductCodeEntity> listProductCodes, List<BatchNumberEntity> listBatchNumbers = null, ProductCategoryEntity productCategoryEntity = null, ProductSubCategoryEntity productSubCategoryEntity = null);
        ProductEntity GetLastProduct();
        bool DeleteProduct(ProductListEntity product);
        bool RemoveAll();
        /// <summary>
        /// ModifyProduct accepts either a ProductListEntity or a ProductEntity, each with or
        /// without category and subcategory entities.
        /// </summary>
        bool ModifyProduct(ProductListEntity product);
        bool ModifyProduct(ProductEntity product);
        bool ModifyProduct(ProductListEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity);
        bool ModifyProduct(ProductEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity);
        /// <summary>
        /// As in the matching NewProduct overload, every parameter after the product-code list
        /// defaults to null.
        /// </summary>
        bool ModifyProduct(ProductListEntity product, List<ProductCodeEntity> productCodeList, List<BatchNumberEntity> batchNumberList = null, ProductCategoryEntity productCategoryEntity = null, ProductSubCategoryEntity productSubCategoryEntity = null);
        List<ProductCategoryEntity> ListProductCategories();
        bool NewProductCategory(ProductCategoryEntity category);
        bool DeleteProductCategory(ProductCategoryEntity category);
        bool ModifyProductCategory(ProductCategoryEntity category);

        int GetTotalProductsCount(object sortData);
        List<ProductListEntity> ListProducts(int startingIndex, int numberOfRecords, object sortData);
        List<ProductBatchNumberListEntity> ListDistinctProducts(int startingIndex, int numberOfRecords, object sortData);
        
    }
}
