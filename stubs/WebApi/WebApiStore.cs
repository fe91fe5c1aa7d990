// Stand-in for what only the web API server keeps, in Server.db beside the program's database: summary documents
// and the e-way bills it issues.
using System.ComponentModel.DataAnnotations;
using CommonLib;
using EntityLayer;
using Microsoft.EntityFrameworkCore;
using PagingControlProject;

namespace WebApi
{
    public class WebApiStore : DbContext
    {
        public static string Folder { get; set; }

        public DbSet<EWayBill> EWayBills { get; set; }
        public DbSet<TransactionSummaryHeadEntity> SummaryHeads { get; set; }
        public DbSet<TransactionSummaryBodyEntity> SummaryBodies { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) =>
            optionsBuilder.UseSqlite("Data Source=" + Path.Combine(Folder, "Server.db"));
    }

    public class EWayBill
    {
        [Key] public string EWayBillNumber { get; set; }
        public string HeadId { get; set; }
        public string CompanyId { get; set; }
        public string VehicleNumber { get; set; }
        public string TransporterId { get; set; }
        public DateTime EwayBillDate { get; set; }
        public DateTime ValidUpto { get; set; }
        public DateTime? CancelEwayBillDate { get; set; }
    }

    /// <summary>
    /// Summary documents (ManageTransactionsSummaryAPI), per company and type.
    /// </summary>
    public static class SummaryStore
    {
        public static object Add(TransactionRoutes.DocumentIn<TransactionSummaryHeadEntity, TransactionSummaryBodyEntity> document) => Save(document, true);

        /// <summary>
        /// A stored document takes the posted head and rows in place of its own.
        /// </summary>
        public static object Modify(TransactionRoutes.DocumentIn<TransactionSummaryHeadEntity, TransactionSummaryBodyEntity> document) => Save(document, false);

        private static object Save(TransactionRoutes.DocumentIn<TransactionSummaryHeadEntity, TransactionSummaryBodyEntity> document, bool isNew)
        {
            using var store = new WebApiStore();
            var head = document.HeadPost;
            if (isNew)
            {
                head.Id = Guid.NewGuid();
                store.SummaryHeads.Add(head);
            }
            else
            {
                store.SummaryBodies.RemoveRange(store.SummaryBodies.Where(x => x.TransactionId == head.Id));
                store.SummaryHeads.Update(head);
            }
            foreach (var row in document.BodyPosts ?? new())
            {
                row.Body.Id = Guid.NewGuid();
                row.Body.TransactionId = head.Id;
                row.Body.CompanyId = head.CompanyId;
                store.SummaryBodies.Add(row.Body);
            }
            store.SaveChanges();
            return head.Id.ToString();
        }

        /// <summary>
        /// The next number of the type's own series: the one after the company's highest stored number of that type.
        /// </summary>
        public static string NextReceiptNumber(TransactionSummaryType type)
        {
            using var store = new WebApiStore();
            var numbers = store.SummaryHeads.Where(x => x.CompanyId == Common.CommonInfo.SelectedCompanyId && x.TransactionType == type && x.ReceiptNumber != null)
                .Select(x => x.ReceiptNumber).AsEnumerable();
            return CommonFunc.IncreamentReceiptNumber(type, numbers.OrderBy(x => x.Length).ThenBy(x => x, StringComparer.Ordinal).LastOrDefault());
        }

        /// <summary>
        /// A stored document's rows in their order; null when no document has that id.
        /// </summary>
        public static List<TransactionSummaryBodyListEntity> Rows(string id)
        {
            using var store = new WebApiStore();
            var head = Find(store, id);
            return head == null ? null : store.SummaryBodies.Where(x => x.TransactionId == head.Id).OrderBy(x => x.Index).AsEnumerable()
                .Select(x => new TransactionSummaryBodyListEntity(x)).ToList();
        }

        /// <summary>
        /// Removes a stored document with its rows; null when no document has that id.
        /// </summary>
        public static bool? Remove(string id)
        {
            using var store = new WebApiStore();
            var head = Find(store, id);
            if (head == null)
                return null;
            store.SummaryBodies.RemoveRange(store.SummaryBodies.Where(x => x.TransactionId == head.Id));
            store.SummaryHeads.Remove(head);
            return store.SaveChanges() > 0;
        }

        private static TransactionSummaryHeadEntity Find(WebApiStore store, string id) =>
            Guid.TryParse(id, out Guid headId) ? store.SummaryHeads.Find(headId) : null;

        public static List<TransactionSummaryHeadListEntity> List(int startingIndex, int numberOfRecords, SortData sortData, TransactionSummaryType type)
        {
            using var store = new WebApiStore();
            var heads = store.SummaryHeads.Where(x => x.CompanyId == Common.CommonInfo.SelectedCompanyId && x.TransactionType == type);
            if (sortData.IsDateEnable == true)
                heads = heads.Where(x => x.Date >= sortData.FromDate && x.Date <= sortData.ToDate);
            if (!string.IsNullOrEmpty(sortData.SearchText))
                heads = heads.Where(x => x.ReceiptNumber.Contains(sortData.SearchText) || x.Description.Contains(sortData.SearchText));
            return heads.OrderByDescending(x => x.Date).Skip(startingIndex).Take(numberOfRecords).AsEnumerable()
                .Select(x => new TransactionSummaryHeadListEntity(x) { Amount = x.TotalValue }).ToList();
        }
    }
}
