/*
 * Barcode rows through TableProvider, plus one page sorted by a date.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using EntityLayer.TableEntity;
using PagingControlProject;

namespace DataLayer
{
    public static class BarcodeProvider
    {
        public static List<BarcodeEntity> List(Expression<Func<BarcodeEntity, bool>> where) => TableProvider<BarcodeEntity>.List(where);

        /// <summary>
        /// The order is a compiled function, so the matching rows are sorted and paged after they
        /// are read; the SortData gives the direction.
        /// </summary>
        public static List<BarcodeEntity> List(Expression<Func<BarcodeEntity, bool>> where, Func<BarcodeEntity, DateTime?> orderBy, int startingIndex, int numberOfRecords, object sortData)
        {
            var rows = List(where);
            // Anything but a descending SortData, null included, sorts ascending; rows with a null
            // date come first when ascending.
            var sorted = (sortData as SortData)?.ListSortDirection == ListSortDirection.Descending ? rows.OrderByDescending(orderBy) : rows.OrderBy(orderBy);
            // With startingIndex 20 and numberOfRecords 10, the sorted rows 21 to 30 come back.
            return sorted.Skip(startingIndex).Take(numberOfRecords).ToList();
        }

        /// <summary>
        /// The database counts the rows; none are read.
        /// </summary>
        public static int ListCount(Expression<Func<BarcodeEntity, bool>> where) => TableProvider<BarcodeEntity>.Count(where);
        public static bool Add(BarcodeEntity barcode) => TableProvider<BarcodeEntity>.Add(barcode);
        public static bool Modify(BarcodeEntity barcode) => TableProvider<BarcodeEntity>.Modify(barcode);
        /// <summary>
        /// Deletes every barcode row in one statement.
        /// </summary>
        public static bool RemoveAll() => TableProvider<BarcodeEntity>.RemoveAll();
    }
}
