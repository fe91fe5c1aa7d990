using CommonLib;
using EntityLayer;

namespace DataLayer
{
    public class ProductProvider : TableProvider<ProductEntity>
    {
        /// <summary>
        /// The product a list row shows, field by field by name; the row's category name has no
        /// place in it.
        /// </summary>
        public static ProductEntity ConvertToProduct(ProductListEntity product) => new CommonFuncDI().Map<ProductEntity>(product);
    }
}
