using System.ComponentModel;
using System.Linq.Expressions;
using log4net;
using Microsoft.EntityFrameworkCore;
using PagingControlProject;

namespace DataLayer
{
    /// <summary>
    /// What the providers do with a table: the providers whose callers list, page, add, modify and
    /// remove rows are this class for their entity. Each call opens the context the settings name,
    /// runs one query or one save, and closes it; rows come back untracked. A failed save is
    /// logged and gives false.
    /// </summary>
    public abstract class TableProvider<E> where E : class
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TableProvider<E>));

        public static List<E> List(Expression<Func<E, bool>> where)
        {
            using var context = SuperInventoryContext.Create();
            return context.Set<E>().AsNoTracking().Where(where).ToList();
        }

        /// <summary>
        /// One page: the matching rows sorted by the SortData's column (when E has it) and
        /// direction, then startingIndex rows skipped and numberOfRecords taken.
        /// </summary>
        public static List<E> List(Expression<Func<E, bool>> where, int startingIndex, int numberOfRecords, object sortData)
        {
            using var context = SuperInventoryContext.Create();
            IQueryable<E> rows = context.Set<E>().AsNoTracking().Where(where);
            if (sortData is SortData sort && typeof(E).GetProperties().Any(p => p.Name == sort.ColumnName))
                rows = sort.ListSortDirection == ListSortDirection.Descending
                    ? rows.OrderByDescending(e => EF.Property<object>(e, sort.ColumnName))
                    : rows.OrderBy(e => EF.Property<object>(e, sort.ColumnName));
            return rows.Skip(startingIndex).Take(numberOfRecords).ToList();
        }

        internal static int Count(Expression<Func<E, bool>> where)
        {
            using var context = SuperInventoryContext.Create();
            return context.Set<E>().Count(where);
        }

        public static bool Add(E row) => Save(context => context.Set<E>().Add(row));

        /// <summary>
        /// Writes every column of the row with its key.
        /// </summary>
        public static bool Modify(E row) => Save(context => context.Set<E>().Update(row));

        public static bool Remove(E row) => Save(context => context.Set<E>().Remove(row));

        internal static bool RemoveAll() => Save(context => context.Set<E>().ExecuteDelete());

        internal static bool Save(Action<SuperInventoryContext> change)
        {
            try
            {
                using var context = SuperInventoryContext.Create();
                change(context);
                context.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Saving " + typeof(E).Name + " failed.", ex);
                return false;
            }
        }
    }
}
