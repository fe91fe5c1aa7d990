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
        public static object Add(TransactionRoutes.DocumentIn<TransactionSummaryHeadEntity, TransactionSummaryBodyEntity> document)
        {
            using var store = new WebApiStore();
            var head = document.HeadPost;
            head.Id = Guid.NewGuid();
            store.SummaryHeads.Add(head);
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
