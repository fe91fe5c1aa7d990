using CommonLib;
using DataLayer;
using EntityLayer;
using PagingControlProject;

namespace BusinessLayer
{
    /// <summary>
    /// Mandi transactions in the local database: each row of a head names the party it is for, and
    /// party balances and invoices are read by party and date.
    /// </summary>
    public static class ManageTransactionsMandi
    {
        /// <summary>
        /// The head's rows, each with its product and the party it names.
        /// </summary>
        public static List<TransactionMandiBodyListEntity> ListBody(string transactionId)
        {
            var rows = TransactionProvider.ListBody(x => x.TransactionId == transactionId);
            var partnerIds = rows.Select(x => x.Body.PartnerId).Distinct().ToList();
            var partners = TableProvider<PartnerEntity>.List(x => partnerIds.Contains(x.Id));
            return rows.Select(x => new TransactionMandiBodyListEntity(x.Body, x.Product, partners.FirstOrDefault(p => p.Id == x.Body.PartnerId))).ToList();
        }

        public static bool AddOrModifyTransaction(TransactionHeadEntity head, List<TransactionMandiBodyListEntity> body)
        {
            foreach (var row in body.Where(x => x.Partner != null))
            {
                row.Body.PartnerId ??= row.Partner.Id;
                row.Body.PartnerName ??= row.Partner.Name;
            }
            return ManageTransactions.Save(head, body.Select(x => new TransactionBodyListEntity(x.Body, x.Product)).ToList());
        }

        /// <summary>
        /// The partner's ledger rows up to the SortData's end date, with its opening balance as a
        /// row of its own; ListVariable adds up to the balance.
        /// </summary>
        public static List<TransactionHeadListEntity> GetPreviousBalance(SortData sortData, string partnerId)
        {
            var partner = TableProvider<PartnerEntity>.List(x => x.Id == partnerId).FirstOrDefault() ?? new PartnerEntity { Id = partnerId };
            var rows = PartnerHeads(new SortData { FromDate = DateTime.MinValue, ToDate = sortData?.ToDate ?? default }, partnerId).Select(ManageTransactions.LedgerRow)
                .Select(x => new TransactionHeadListEntity(x.Head, partner, (x.Amount ?? 0) + (x.Payment ?? 0), x.PartyName)).ToList();
            rows.Insert(0, new TransactionHeadListEntity(null, partner, ManageTransactions.OpeningBalance(partner), partner.Name));
            return rows;
        }

        public static List<TransactionHeadListEntity> ListPartnerTransactions(string searchText, int startIndex, int numberOfRecord, SortData sortData, AccountType accountType, bool CreditCashBoth = false)
        {
            return ManageTransactions.PartnerBalances(searchText, sortData, accountType).Skip(startIndex).Take(numberOfRecord).ToList();
        }

        /// <summary>
        /// The rows sold to or bought from the partner in the SortData's dates.
        /// </summary>
        public static List<TransactionBodyEntity> GetProducts(SortData sortData, string partnerId)
        {
            var ids = PartnerHeads(sortData, partnerId).Where(x => x.Head.TransactionType != TransactionType.Payment).Select(x => x.Head.Id).ToList();
            return TransactionProvider.ListBody(x => ids.Contains(x.TransactionId)).Select(x => x.Body).ToList();
        }

        /// <summary>
        /// The partner's latest payment up to the SortData's end date, null when there is none.
        /// </summary>
        public static TransactionHeadEntity GetLastPayment(SortData sortData, string partnerId)
        {
            var toDate = sortData == null || sortData.ToDate == default ? DateTime.MaxValue : sortData.ToDate;
            return PartnerHeads(null, partnerId).Select(x => x.Head)
                .Where(x => x.TransactionType == TransactionType.Payment && x.Date <= toDate).OrderBy(x => x.Date).LastOrDefault();
        }

        private static List<TransactionHeadListEntity> PartnerHeads(SortData sortData, string partnerId)
        {
            var dated = sortData == null ? null : new SortData { FromDate = sortData.FromDate, ToDate = sortData.ToDate, IsDateEnable = sortData.IsDateEnable };
            return new ManageTransactions(null).ListHead(partnerId, true, true, AccountType.Both, dated);
        }
    }
}
