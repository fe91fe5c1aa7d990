/*
 * Drives ManageTransactions and ManageTransactionsMandi against a fresh database for each test. It
 * checks stock, batch and code tracking, invoice numbering, party ledgers and paging within a date
 * range. Save builds a credit head for R1 with rows of P1 and stores it through
 * AddOrModifyTransaction. That is why most quantities and balances below start from the seeded
 * opening figures. The static CommonInfo values the tests change are captured in fields and
 * restored in Dispose.
 */
using System.ComponentModel;
using BusinessLayer;
using Common;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.TableEntity;
using Microsoft.Data.Sqlite;
using PagingControlProject;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// Single-user transactions of company C1 on a SQLite database in a folder of its own: product
    /// P1 (opening stock 5) and customer R1 (opening balance 100 to receive) are stored.
    /// </summary>
    public class TransactionsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "aldavel-" + Guid.NewGuid());
        /// <summary>
        /// The static values the tests overwrite are captured at construction so that Dispose can
        /// put them back.
        /// </summary>
        private readonly string _systemFilePath = CommonInfo.SystemFilePath;
        private readonly string _invoicePrefix = CommonInfo.INVOICE_PREFIX;
        private readonly ManageTransactions _transactions = new ManageTransactions(new FileConfig());

        public TransactionsTests()
        {
            // SystemFilePath points at the test folder before the database settings are written.
            // Dispose deletes the settings file before restoring it.
            CommonInfo.SystemFilePath = _folder;
            DatabaseConnection.WriteDbSettings(_folder, "Transactions");
            Assert.True(DatabaseConnection.CreateDatabase());
            new CommonFuncDI().SetSelectedCompanyId("C1");
            TableProvider<ProductEntity>.Add(new ProductEntity { Id = "P1", Name = "Rice 5kg", OpeningStock = 5, SellPriceA = 300, CompanyId = "C1" });
            TableProvider<PartnerEntity>.Add(new PartnerEntity { Id = "R1", Name = "Ravi", Customer = true, OpeningBalance = 100, ReceivePay = ReceivePayType.Receive, CompanyId = "C1" });
        }

        public void Dispose()
        {
            // This restores the invoice prefix the numbering test changes. It clears the
            // connection pool so the database file can be deleted with the folder.
            CommonInfo.INVOICE_PREFIX = _invoicePrefix;
            File.Delete(CommonInfo.DB_SETTING_FILE_PATH);
            CommonInfo.SystemFilePath = _systemFilePath;
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Stores one head for R1 with one row of P1 for each (quantity, price) pair, and only
        /// sales take the next receipt number. The total is the sum of quantity times price, for
        /// example (2, 300) and (1, 310) give 910.
        /// </summary>
        private TransactionHeadEntity Save(TransactionType type, DateTime date, params (decimal Quantity, decimal Price)[] rows)
        {
            var head = new TransactionHeadEntity
            {
                TransactionType = type, PartnerId = "R1", PartyName = "Ravi", Date = date, InvoiceType = InvoiceType.Credit, MarkForGST = true,
                ReceiptNumber = type == TransactionType.Sale ? _transactions.NextReceiptNumber(type) : null,
                TotalPrice = rows.Sum(x => x.Quantity * x.Price)
            };
            var body = rows.Select(x => new TransactionBodyListEntity(new TransactionBodyEntity { ProductId = "P1", Quantity = x.Quantity, Price = x.Price }, null)).ToList();
            Assert.True(_transactions.AddOrModifyTransaction(head, body));
            return head;
        }

        [Fact]
        public void A_purchase_then_a_sale_of_the_product_changes_its_remaining_quantity()
        {
            // 5 in opening stock plus 10 bought gives 15.
            Save(TransactionType.Purchase, DateTime.Now, (10, 250));
            Assert.Equal(15, _transactions.GetRemainingQuantity("P1"));

            var sale = Save(TransactionType.Sale, DateTime.Now, (4, 300));
            Assert.Equal(11, _transactions.GetRemainingQuantity("P1"));
            // Passing the sale's receipt number leaves that sale out, adding back the 4 it took.
            // That is the figure an edit of that sale needs.
            Assert.Equal(15, _transactions.GetRemainingQuantity("P1", sale.ReceiptNumber));
            Assert.Equal(11, _transactions.ListInventory("rice", 0, 10, null).Single().Body.Quantity);
            // Each movement is listed signed, +10 bought and -4 sold; the opening stock is not a
            // row.
            Assert.Equal(new decimal[] { 10, -4 }, _transactions.ListInventoryDetails("P1").Select(x => x.ListVariable));
        }

        [Fact]
        public void A_company_whose_sales_have_no_invoice_date_loads_with_its_first_sale_date()
        {
            var companies = new ManageCompanyInformation(_transactions);
            Assert.True(companies.NewCompany(new CompanyInformationEntity { Id = "C1", Name = "Ravi Stores" }));
            var sale = Save(TransactionType.Sale, DateTime.Today.AddDays(-3), (1, 300));
            Save(TransactionType.Sale, DateTime.Today, (1, 300));

            // Loading company C1 sets FirstTransactionDate from its sales, and the earlier sale,
            // three days back, is the one used.
            companies.SetCommonInfoValues("C1");

            Assert.Equal(sale.Date, CommonInfo.FirstTransactionDate);
        }

        [Fact]
        public void The_next_invoice_number_follows_the_saved_sale_and_starts_again_in_a_new_financial_year()
        {
            string first = _transactions.NextReceiptNumber(TransactionType.Sale);
            // With no sales stored, the first number is the sale prefix followed by 0001.
            Assert.Equal(CommonFunc.GetPrefix(TransactionType.Sale) + "0001", first);
            Save(TransactionType.Sale, DateTime.Now, (1, 300));
            // MaxInvoiceNumber(true) gives the highest saved sale number, which the next number
            // follows.
            Assert.Equal(first, _transactions.MaxInvoiceNumber(true));
            Assert.Equal(CommonFunc.GetPrefix(TransactionType.Sale) + "0002", _transactions.NextReceiptNumber(TransactionType.Sale));

            // The program's next financial year starts with the next year's prefix.
            CommonInfo.INVOICE_PREFIX = "A" + CommonFunc.ToFinancialYearShort(DateTime.Now.AddYears(1));
            // The stored sale carries the old prefix, so under the new prefix numbering starts
            // again at 0001.
            Assert.Equal(CommonInfo.INVOICE_PREFIX + "0001", _transactions.NextReceiptNumber(TransactionType.Sale));
        }

        [Fact]
        public void Editing_a_sale_replaces_its_rows_and_removing_it_restores_the_stock()
        {
            var sale = Save(TransactionType.Sale, DateTime.Now, (2, 300), (1, 310));
            // Three units sold out of the opening 5 leave 2.
            Assert.Equal(2, _transactions.GetRemainingQuantity("P1"));

            var rows = _transactions.ListBody(sale.Id);
            rows.RemoveAt(1);
            rows[0].Body.Quantity = 3;
            // Saving the head with the changed list replaces its stored rows: the removed row goes
            // and the edited row holds 3.
            Assert.True(_transactions.AddOrModifyTransaction(sale, rows));
            Assert.Equal(new decimal[] { 3 }, _transactions.ListBody(sale.Id).Select(x => x.Body.Quantity));
            // Still 2, because the edit swaps 2 + 1 for 3. Stock is counted from the new rows
            // only, not added to the old ones.
            Assert.Equal(2, _transactions.GetRemainingQuantity("P1"));

            Assert.True(_transactions.RemoveTransaction(sale));
            Assert.Empty(_transactions.ListBody(sale.Id));
            Assert.Empty(_transactions.ListHead(sale.ReceiptNumber, TransactionType.Sale));
            // Removing the sale gives back all 3 units, so the opening 5 remains.
            Assert.Equal(5, _transactions.GetRemainingQuantity("P1"));
        }

        [Fact]
        public void Codes_bought_stay_unsold_until_a_sale_takes_them_and_a_row_adds_its_batch_number()
        {
            var codes = new ManageProductCodes(new FileConfig(), _transactions);
            TransactionBodyListEntity Row(decimal quantity, params string[] productCodes) => new TransactionBodyListEntity(
                new TransactionBodyEntity { ProductId = "P1", Quantity = quantity, Price = 250, BatchNumber = "B-7" }, null)
            { ProductCode = productCodes.Select(x => new TransactionProductCodeEntity { ProductCode = x }).ToList() };

            // The purchase brings in codes SN1 and SN2 under batch B-7, and it is saved without a
            // receipt number.
            Assert.True(_transactions.AddOrModifyTransaction(new TransactionHeadEntity { TransactionType = TransactionType.Purchase, PartnerId = "R1", Date = DateTime.Now },
                new List<TransactionBodyListEntity> { Row(2, "SN1", "SN2") }));
            var sale = new TransactionHeadEntity { TransactionType = TransactionType.Sale, PartnerId = "R1", Date = DateTime.Now };
            Assert.True(_transactions.AddOrModifyTransaction(sale, new List<TransactionBodyListEntity> { Row(1, "SN2") }));

            // SN2 went out with the sale, which leaves SN1 unsold.
            Assert.Equal(new[] { "SN1" }, codes.GetUnsoldProductCodeByProductId("P1").Select(x => x.Code));
            Assert.Equal(new[] { "SN2" }, _transactions.ListBody(sale.Id).Single().ProductCode.Select(x => x.ProductCode));
            // Batch B-7 has 2 bought less 1 sold, which is 1.
            Assert.Equal(1, _transactions.ListBatchNumbersWithRemainingQuantity("P1", "Rice 5kg", "", 0, 10, null).Single(x => x.BatchNumber == "B-7").RemainingQuantity);

            Assert.True(_transactions.RemoveTransaction(sale));
            // Removing the sale returns SN2 to the unsold codes. The list is sorted because its
            // order is not asserted.
            Assert.Equal(new[] { "SN1", "SN2" }, codes.GetUnsoldProductCodeByProductId("P1").Select(x => x.Code).OrderBy(x => x));
        }

        [Fact]
        public void The_ledger_and_balance_of_the_party_follow_a_sale_and_a_payment()
        {
            // A sale of 2 at 300 makes 600. It is dated a day back so it sorts before the payment.
            var sale = Save(TransactionType.Sale, DateTime.Now.AddDays(-1), (2, 300));
            var payment = new TransactionHeadEntity
            {
                TransactionType = TransactionType.Payment, ReferenceTransactionType = TransactionType.Sale, ReferenceReceiptNumber = sale.ReceiptNumber,
                PartnerId = "R1", Date = DateTime.Now, TotalPrice = 250, ReceiptNumber = _transactions.NextPaymentNumber(true)
            };
            // The payment of 250 has no rows and is saved together with the referenced sale,
            // passed as the third argument.
            Assert.True(_transactions.AddOrModifyTransaction(payment, new List<TransactionBodyListEntity>(), sale));

            var ledger = _transactions.ListHead("R1", true, false, AccountType.Both, new SortData("Date", ListSortDirection.Ascending));
            // The sale shows as +600 and the payment as -250; the opening balance is not a ledger
            // row.
            Assert.Equal(new decimal[] { 600, -250 }, ledger.Select(x => x.ListVariable));
            // The balance before the payment is the opening 100 plus the sale's 600.
            Assert.Equal(700, _transactions.GetPreviousBalance("R1", true, false, payment.ReceiptNumber));
            // The balance after everything is 100 + 600 - 250 = 450, and the search text rav
            // matches Ravi.
            Assert.Equal(450, _transactions.ListPartnerTransactions("rav", 0, 10, new SortData(), AccountType.Both).Single().ListVariable);
            Assert.Single(_transactions.ListHeadPaymentByReference(sale.ReceiptNumber));
        }

        [Fact]
        public void Sales_are_listed_by_date_range_a_page_at_a_time()
        {
            // Every date has the same noon time, so FromDate, five days back, falls after the sale
            // ten days back and before the one three days back.
            var today = DateTime.Today.AddHours(12);
            var sales = new[] { -10, -3, -2, -1 }.Select(days => Save(TransactionType.Sale, today.AddDays(days), (1, 300))).ToList();
            Save(TransactionType.Purchase, today.AddDays(-2), (1, 250));

            var range = new SortData("Date", ListSortDirection.Descending) { FromDate = today.AddDays(-5), ToDate = today };
            // The purchase is in range but of another type, and three of the four sales fall
            // inside the range.
            Assert.Equal(3, _transactions.ListHeadCount(range, TransactionType.Sale));
            // Newest first: the sales one and two days back fill the first page of two.
            Assert.Equal(new[] { sales[3].Id, sales[2].Id }, _transactions.ListHead(0, 2, range, TransactionType.Sale).Select(x => x.Head.Id));
            // The first argument is a row offset, so skipping 2 leaves the sale three days back.
            Assert.Equal(new[] { sales[1].Id }, _transactions.ListHead(2, 2, range, TransactionType.Sale).Select(x => x.Head.Id));
        }

        [Fact]
        public async Task The_last_sale_price_of_a_product_for_a_party_is_that_of_its_latest_sale()
        {
            Save(TransactionType.Sale, DateTime.Now.AddDays(-2), (1, 280));
            Save(TransactionType.Sale, DateTime.Now.AddDays(-1), (1, 295));
            Save(TransactionType.Purchase, DateTime.Now, (1, 250));

            // As the sale screen's LastPrice asks: the party's sales side, up to now, newest first.
            var heads = await _transactions.ListHeadAsync("R1", true, false, AccountType.Both, new SortData("Date") { FromDate = DateTime.MinValue, ToDate = DateTime.Now });
            var prices = new List<decimal>();
            foreach (var head in heads.OrderByDescending(x => x.Head.Date))
                prices.AddRange((await _transactions.ListBodyAsync(head.Head.Id)).Where(x => x.Body.ProductId == "P1").Select(x => x.Body.Price));
            // The purchase's 250 is absent because only the sales side is listed, and the newest
            // sale's 295 comes first.
            Assert.Equal(new decimal[] { 295, 280 }, prices);
        }

        [Fact]
        public void A_mandi_transaction_is_saved_with_the_party_of_each_row_and_listed()
        {
            var head = new TransactionHeadEntity { TransactionType = TransactionType.Sale, PartnerId = "R1", Date = DateTime.Now, TotalPrice = 90, InvoiceType = InvoiceType.Credit };
            // Each mandi row carries its own party object along with its body.
            var row = new TransactionMandiBodyListEntity(new TransactionBodyEntity { ProductId = "P1", Quantity = 3, Price = 30, Weight = 12 }, null,
                TableProvider<PartnerEntity>.List(x => x.Id == "R1").Single());
            Assert.True(ManageTransactionsMandi.AddOrModifyTransaction(head, new List<TransactionMandiBodyListEntity> { row }));

            var saved = ManageTransactionsMandi.ListBody(head.Id).Single();
            Assert.Equal(("R1", "Ravi", "Rice 5kg", 12m), (saved.Body.PartnerId, saved.Partner.Name, saved.Product.Name, saved.Body.Weight));
            var today = new SortData { FromDate = DateTime.Today, ToDate = DateTime.Today.AddDays(1) };
            // GetProducts lists the party's quantities in the date range: the single row of 3.
            Assert.Equal(new decimal[] { 3 }, ManageTransactionsMandi.GetProducts(today, "R1").Select(x => x.Quantity));
            // 190 is the opening 100 plus the head's total of 90, that is 3 × 30.
            Assert.Equal(190, ManageTransactionsMandi.GetPreviousBalance(today, "R1").Sum(x => x.ListVariable));
            // The party list shows the same 190 as R1's balance for the day.
            Assert.Equal(190, ManageTransactionsMandi.ListPartnerTransactions("", 0, 10, today, AccountType.Both).Single().ListVariable);
        }

        [Fact]
        public void A_mandi_document_of_three_parties_numbers_each_head_after_the_one_before_it()
        {
            // R2 and R3 join R1, which gives three parties in Id order.
            TableProvider<PartnerEntity>.Add(new PartnerEntity { Id = "R2", Name = "Anu", Customer = true, CompanyId = "C1" });
            TableProvider<PartnerEntity>.Add(new PartnerEntity { Id = "R3", Name = "Mani", Customer = true, CompanyId = "C1" });
            // As the mandi screen saves: the first party's head takes the screen's number, each further
            // party's head the number after the head before it.
            string number = CommonFunc.IncreamentReceiptNumberForSale(_transactions.MaxInvoiceNumber(false), true);
            foreach (var partner in TableProvider<PartnerEntity>.List(x => true).OrderBy(x => x.Id))
            {
                var head = new TransactionHeadEntity { TransactionType = TransactionType.Sale, PartnerId = partner.Id, Date = DateTime.Now, ReceiptNumber = number, TotalPrice = 30 };
                var row = new TransactionMandiBodyListEntity(new TransactionBodyEntity { ProductId = "P1", Quantity = 1, Price = 30 }, null, partner);
                Assert.True(ManageTransactionsMandi.AddOrModifyTransaction(head, new List<TransactionMandiBodyListEntity> { row }));
                // IncreamentReceiptNumber steps from the head just saved, so the heads get 0001,
                // 0002 and 0003 after the prefix.
                number = CommonFunc.IncreamentReceiptNumber(TransactionType.Sale, head.ReceiptNumber);
            }

            var saved = TransactionProvider.ListHead(x => x.TransactionType == TransactionType.Sale).OrderBy(x => x.Head.PartnerId).Select(x => x.Head.ReceiptNumber);
            // With no earlier sales, numbering starts at 0001 under INVOICE_PREFIX.
            Assert.Equal(new[] { "0001", "0002", "0003" }.Select(x => CommonInfo.INVOICE_PREFIX + x), saved);
            // The number after the three saved heads is 0004.
            Assert.Equal(CommonInfo.INVOICE_PREFIX + "0004", _transactions.NextReceiptNumber(TransactionType.Sale));
        }
    }
}
