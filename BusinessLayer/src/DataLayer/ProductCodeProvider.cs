/*
 * Product code rows through TableProvider, with the sold and unsold codes split by IsSoldOut.
 */
using System.Linq.Expressions;
using EntityLayer.TableEntity;

namespace DataLayer
{
    public static class ProductCodeProvider
    {
        public static List<ProductCodeEntity> List(Expression<Func<ProductCodeEntity, bool>> where) => TableProvider<ProductCodeEntity>.List(where);
        /// <summary>
        /// The database does the sort and the paging, by the SortData's column.
        /// </summary>
        public static List<ProductCodeEntity> List(Expression<Func<ProductCodeEntity, bool>> where, int startIndex, int numberOfRecords, object sortData) => TableProvider<ProductCodeEntity>.List(where, startIndex, numberOfRecords, sortData);
        /// <summary>
        /// The IsSoldOut filter runs in memory, so every row that matches where is read first.
        /// </summary>
        public static List<ProductCodeEntity> GetSoldProductCode(Expression<Func<ProductCodeEntity, bool>> where) => List(where).Where(p => p.IsSoldOut).ToList();
        public static List<ProductCodeEntity> GetUnSoldProductCode(Expression<Func<ProductCodeEntity, bool>> where) => List(where).Where(p => !p.IsSoldOut).ToList();
    }
}
