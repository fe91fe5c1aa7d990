/*
 * Reads batch numbers; TransactionProvider is what adds them during saves.
 */
using System.Linq.Expressions;
using EntityLayer.TableEntity;

namespace DataLayer
{
    public static class BatchNumberProvider
    {
        public static List<BatchNumberEntity> List(Expression<Func<BatchNumberEntity, bool>> where) => TableProvider<BatchNumberEntity>.List(where);
    }
}
