using System.Linq.Expressions;
using EntityLayer.TableEntity;

namespace DataLayer
{
    public static class BalanceSheetProvider
    {
        public static List<BalanceSheetEntity> ListBody(Expression<Func<BalanceSheetEntity, bool>> where) => TableProvider<BalanceSheetEntity>.List(where);

        /// <summary>
        /// The body is the company's whole balance sheet: its rows are added or overwritten by Id,
        /// and the company's stored rows that are not in it are removed.
        /// </summary>
        public static bool AddOrModifyBalanceSheet(List<BalanceSheetEntity> body, string companyId)
        {
            var ids = body.Select(x => x.Id).ToList();
            return TableProvider<BalanceSheetEntity>.Save(context =>
            {
                context.BalanceSheet.RemoveRange(context.BalanceSheet.Where(x => x.CompanyId == companyId && !ids.Contains(x.Id)));
                var stored = context.BalanceSheet.Where(x => ids.Contains(x.Id)).Select(x => x.Id).ToList();
                body.ForEach(x => { if (stored.Contains(x.Id)) context.Update(x); else context.Add(x); });
            });
        }
    }
}
