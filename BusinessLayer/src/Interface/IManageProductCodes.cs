/*
 * Declares product-code queries: a text search, all codes for a product, a paged variant, and the
 * sold or unsold codes of a product.
 */
using EntityLayer.TableEntity;
using System.Collections.Generic;

namespace BusinessLayer.Interface
{
    public interface IManageProductCodes
    {
        List<ProductCodeEntity> ListProductCodes(string searchText);

        List<ProductCodeEntity> GetProductCodeByProductId(string productId);
        /// <summary>
        /// sortData here is the concrete PagingControlProject.SortData, not object as in the
        /// product and partner managers' paged calls.
        /// </summary>
        List<ProductCodeEntity> GetProductCodeByProductId(string productId, int startIndex, int numberOfRecords, PagingControlProject.SortData sortData);
        List<ProductCodeEntity> GetUnsoldProductCodeByProductId(string productId);
        List<ProductCodeEntity> GetSoldProductCodeByProductId(string productId);
    }
}
