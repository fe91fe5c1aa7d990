using System.Linq.Expressions;
using EntityLayer;

namespace DataLayer
{
    public class ProductCategoryProvider : TableProvider<ProductCategoryEntity>
    {
        /// <summary>
        /// Counts the matching rows; the sort does not change a count.
        /// </summary>
        public static int GetTotalProductsCategoryCount(Expression<Func<ProductCategoryEntity, bool>> where, object sortData) => Count(where);
    }
}
