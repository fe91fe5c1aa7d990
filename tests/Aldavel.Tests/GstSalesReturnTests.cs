/*
 * Runs the whole GSTR-1 path on a real SQLite database in a temporary folder. Transactions are
 * saved through ManageTransactions and listed the way the sales screen lists them. They are then
 * turned into offline JSON files, spreadsheets, a zip, or requests to the shared local GST server.
 * The constructor points the static CommonInfo paths and company settings at that folder and
 * registers the services the report and upload code resolve. Dispose puts the paths back and
 * removes the folder. CommonInfo is static, and the GstServer collection keeps these tests from
 * running alongside the other GST tests.
 */
using System.ComponentModel;
using System.IO.Compression;
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using DataLayer;
using EntityLayer;
using GSTRAPI;
using GSTRAPI.Interface;
using GSTRAPI.Validations;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using PagingControlProject;
using TelveVex.Tables;
using TelveVex.Tables.Interfaces;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// Last month's sales of company C1 on a SQLite file: a B2B sale to a registered buyer in
    /// another state, a B2CL sale over 2.5 lakh into Delhi, a local B2CS sale and a credit note to
    /// the registered buyer, whose GSTIN is on the party only. The services are joined as the
    /// program joins them; HSN descriptions and uploads go to the provider's stand-in.
    /// </summary>
    [Collection("GstServer")]
    public class GstSalesReturnTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and
        /// database.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "aldavel-" + Guid.NewGuid());
        /// <summary>
        /// These are read by the field initializers before the constructor body replaces them, so
        /// Dispose can restore the values the other tests expect.
        /// </summary>
        private readonly string _systemFilePath = CommonInfo.SystemFilePath;
        private readonly string _reportFolderPath = CommonInfo.ReportFolderPath;
        private readonly GstServerFixture _server;
        private readonly ServiceProvider _services;
        private readonly ManageTransactions _transactions = new ManageTransactions(new FileConfig());
        /// <summary>
        /// The 5th of the previous month, e.g. 5 February when the test runs in March. The saved
        /// transactions therefore fall inside a whole calendar month that has already ended.
        /// </summary>
        private readonly DateTime _date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1).AddDays(4);

        public GstSalesReturnTests(GstServerFixture server)
        {
            _server = server;
            CommonInfo.SystemFilePath = _folder;
            CommonInfo.ReportFolderPath = Path.Combine(_folder, "Reports");
            DatabaseConnection.WriteDbSettings(_folder, "GstReturns");
            // The database must exist before the products and parties below are added, so a failed
            // creation stops the test here.
            Assert.True(DatabaseConnection.CreateDatabase());
            // Every product, party and listing below uses company C1, matching this selection.
            new CommonFuncDI().SetSelectedCompanyId("C1");
            CommonInfo.GstNumber = "27AAPFU0939F1ZV";
            CommonInfo.StoreStateCode = "27";
            CommonInfo.GSTReturnFrequency = "1";

            // The tests resolve the report helper, the offline JSON service, the validators and
            // GSTR1API from this provider. Each dependency they take must be registered here, or
            // GetRequiredService throws.
            var services = new ServiceCollection();
            // The file config handed to the services points at the same temporary folder as
            // CommonInfo.SystemFilePath.
            services.AddSingleton<IFileConfig>(new FileConfig { SystemFilePath = _folder });
            services.AddSingleton<IFileConfigGst, FileConfigGst>();
            services.AddSingleton<ICommonFuncDI, CommonFuncDI>();
            services.AddTransient<IManageTransactions, ManageTransactions>();
            services.AddTransient<IManageTransactionSetting, ManageTransactionSetting>();
            services.AddTransient<IManagePartners, ManagePartners>();
            services.AddTransient<IGSTR1API, GSTR1API>();
            services.AddTransient<IValidation, Validation>();
            services.AddTransient<IValidationB2BOfflineJson, ValidationB2BOfflineJson>();
            services.AddTransient<IValidationOfflineJson, ValidationOfflineJson>();
            services.AddSingleton<IValidationGeneral, ValidationGeneral>();
            services.AddSingleton<IValidationB2B, ValidationB2B>();
            services.AddSingleton<IValidationB2CL, ValidationB2CL>();
            services.AddSingleton<IUploadGSTR1Service, UploadGSTR1Service>();
            services.AddSingleton<IFileGSTR1Service, FileGSTR1Service>();
            services.AddSingleton<ITransactionsViewModelHelper, TransactionsViewModelHelper>();
            services.AddTransient<IAuthenticationAPIMaster, AuthenticationAPIMaster>();
            services.AddTransient<IValidationB2CLOfflineJson, ValidationB2CLOfflineJson>();
            services.AddTransient<IGSTR1OfflineJsonService, GSTR1OfflieJsonService>();
            _services = services.BuildServiceProvider();

            // Three products and three customer parties. R1 is registered in state 29, R2 has no
            // GSTIN and is in state 07, and R3 has no GSTIN and is in the store's own state 27.
            Product("P1", "Rice", "10061010", "KGS", GSTTaxSlabEnum.Tax5);
            Product("P2", "Laptop", "84713010", "NOS", GSTTaxSlabEnum.Tax18);
            Product("P3", "Sugar", "17011490", "KGS", GSTTaxSlabEnum.Tax5);
            Party("R1", "Buyer Traders", "29AABCU9603R1ZJ", "29");
            Party("R2", "Delhi Walk-in", null, "07");
            Party("R3", "Local Walk-in", null, "27");
        }

        public void Dispose()
        {
            _services.Dispose();
            File.Delete(CommonInfo.DB_SETTING_FILE_PATH);
            CommonInfo.SystemFilePath = _systemFilePath;
            CommonInfo.ReportFolderPath = _reportFolderPath;
            // SQLite pools its connections, and a pooled connection can still hold the database
            // file open. The pools are therefore cleared before the folder is deleted.
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        private static void Product(string id, string name, string hsn, string unit, GSTTaxSlabEnum slab) =>
            TableProvider<ProductEntity>.Add(new ProductEntity { Id = id, Name = name, HSNCode = hsn, Unit = unit, GSTTaxSlab = slab, CompanyId = "C1" });

        private static void Party(string id, string name, string gstNumber, string stateCode) =>
            TableProvider<PartnerEntity>.Add(new PartnerEntity { Id = id, Name = name, GSTNumber = gstNumber, StateCode = stateCode, Customer = true, CompanyId = "C1" });

        /// <summary>
        /// Saves one single-line transaction dated _date, with tax added on top of the price: tax =
        /// quantity × price × rate / 100. For the rice sale that is 10 × 100 × 5 / 100 = 50, giving
        /// TotalPrice 1050. The receipt number is the next one for the type, and the assertion
        /// stops the test if the save fails.
        /// </summary>
        private void Save(TransactionType type, string partnerId, string stateCode, string productId, string name, string hsn, string unit,
            GSTTaxSlabEnum slab, decimal quantity, decimal price, decimal rate)
        {
            decimal tax = quantity * price * rate / 100;
            var head = new TransactionHeadEntity
            {
                TransactionType = type, PartnerId = partnerId, Date = _date, InvoiceDate = _date, InvoiceType = InvoiceType.Credit,
                MarkForGST = true, StateCode = stateCode, ReceiptNumber = _transactions.NextReceiptNumber(type),
                TotalPrice = quantity * price + tax, GST = tax,
            };
            var body = new TransactionBodyEntity
            {
                ProductId = productId, ProductName = name, HSNCode = hsn, Unit = unit, Quantity = quantity, Price = price,
                GSTTaxSlab = slab, DiscountType = DiscountTypeEnum.Percentage, IsTaxIncludedInSellPrice = false,
            };
            Assert.True(_transactions.AddOrModifyTransaction(head, new List<TransactionBodyListEntity> { new TransactionBodyListEntity(body, null) }));
        }

        /// <summary>
        /// Worked through Save: R1 rice is 1000 + 50 = 1050, out of state and registered, so B2B.
        /// R2 laptop is 300000 + 54000 = 354000, over 2.5 lakh and out of state, so B2CL. R3 sugar
        /// is 200 + 10 = 210, local, so B2CS. The credit note to R1 on 2 kg is 200 + 10 = 210.
        /// </summary>
        private void SaveMonth()
        {
            Save(TransactionType.Sale, "R1", "29", "P1", "Rice", "10061010", "KGS", GSTTaxSlabEnum.Tax5, 10, 100, 5);
            Save(TransactionType.Sale, "R2", "07", "P2", "Laptop", "84713010", "NOS", GSTTaxSlabEnum.Tax18, 1, 300000, 18);
            Save(TransactionType.Sale, "R3", "27", "P3", "Sugar", "17011490", "KGS", GSTTaxSlabEnum.Tax5, 5, 40, 5);
            Save(TransactionType.CreditNote, "R1", "29", "P1", "Rice", "10061010", "KGS", GSTTaxSlabEnum.Tax5, 2, 100, 5);
        }

        /// <summary>The sales list with the month's debit and credit notes, as the sales screen hands it to the report.</summary>
        private List<TransactionHeadListEntity> ListForReport()
        {
            // The window is the whole month of _date, from midnight on the 1st to one second
            // before the next month starts.
            var from = new DateTime(_date.Year, _date.Month, 1);
            var sort = new SortData("Date", ListSortDirection.Descending, "")
            {
                CompanyId = "C1", FromDate = from, ToDate = from.AddMonths(1).AddSeconds(-1), TransactionType = TransactionType.Sale, TransactionStatus = TransactionStatus.All,
            };
            // Every sale row is taken from index 0 onward. The debit and credit notes come from a
            // separate query and are appended, so the list mixes sales and notes.
            var list = _transactions.ListHead<DateTime>(0, int.MaxValue, sort, TransactionType.Sale).Result;
            list.AddRange(_transactions.ListHeadDebitOrCredit(new SortData("Date", ListSortDirection.Descending, "") { CompanyId = "C1", FromDate = sort.FromDate, ToDate = sort.ToDate }));
            return list;
        }

        /// <summary>
        /// On success Result.Error carries the output path rather than a message. The JSON-only
        /// download gives a file path, which is why the first test takes its directory; the other
        /// modes give a folder.
        /// </summary>
        private Result Download(bool all, bool excel, bool json)
        {
            var helper = _services.GetRequiredService<ITransactionsViewModelHelper>();
            // In these tests (true, false, false) yields the zip of spreadsheets and GSTR files,
            // (false, true, false) the Tally sheet, and (false, false, true) the GSTR-1 JSON file.
            helper.SetReportSelection(all, excel, json);
            return helper.DownloadReport(null, ListForReport(), TransactionType.Sale, _date.Month, _date.Year).Result;
        }

        /// <summary>
        /// The month is not zero-padded here, e.g. GSTR1_2_2025.json. The fp field inside the file
        /// uses MMyyyy, e.g. 022025.
        /// </summary>
        private string Gstr1FileName => $"GSTR1_{_date.Month}_{_date.Year}.json";

        [Fact]
        public void GSTR1_file_holds_the_B2B_B2CL_B2CS_and_credit_note_sections_with_their_totals()
        {
            SaveMonth();

            var result = Download(false, false, true);

            Assert.True(result.Success, result.Error);
            var file = JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(result.Error), Gstr1FileName)));
            Assert.Equal(("27AAPFU0939F1ZV", _date.ToString("MMyyyy")), ((string)file["gstin"], (string)file["fp"]));
            var b2b = Assert.Single(file["b2b"]);
            Assert.Equal("29AABCU9603R1ZJ", (string)b2b["ctin"]);
            var b2bInvoice = Assert.Single(b2b["inv"]);
            // The B2B invoice is 1050 with 1000 taxable and all 50 as IGST, because the buyer's
            // state 29 differs from the store's 27.
            Assert.Equal((1050m, "29"), ((decimal)b2bInvoice["val"], (string)b2bInvoice["pos"]));
            Assert.Equal((1000m, 50m), ((decimal)b2bInvoice["itms"][0]["itm_det"]["txval"], (decimal)b2bInvoice["itms"][0]["itm_det"]["iamt"]));
            var b2cl = Assert.Single(file["b2cl"]);
            Assert.Equal("07", (string)b2cl["pos"]);
            Assert.Equal(354000m, (decimal)Assert.Single(b2cl["b2cl"])["val"]);
            var b2cs = Assert.Single(file["b2cs"]);
            // The local sale's 10 of tax splits into 5 CGST and 5 SGST on 200 taxable.
            Assert.Equal(("27", "INTRA", 200m, 5m, 5m), ((string)b2cs["pos"], (string)b2cs["sply_ty"], (decimal)b2cs["txval"], (decimal)b2cs["camt"], (decimal)b2cs["samt"]));
            var cdnr = Assert.Single(file["cdnr"]);
            Assert.Equal("29AABCU9603R1ZJ", (string)cdnr["ctin"]);
            var note = Assert.Single(cdnr["nt"]);
            // The credit note to R1 is reported under cdnr with the buyer's GSTIN, as note type C
            // with value 210.
            Assert.Equal(("C", 210m), ((string)note["ntty"], (decimal)note["val"]));
            Assert.Equal(new[] { "Rice" }, file["hsn"]["hsn_b2b"].Select(x => (string)x["desc"]));
            // The first document entry counts 3, the number of sales saved; the credit note is not
            // part of that count.
            Assert.Equal(3, (int)file["doc_issue"]["doc_det"][0]["docs"][0]["totnum"]);
        }

        [Fact]
        public void A_sale_with_no_party_but_a_GSTIN_on_the_bill_is_reported_to_that_GSTIN_and_summed_in_the_B2B_HSN_rows_alone()
        {
            // The sale is saved with no party. The GSTIN is then set only on the listed head, in
            // memory, so the services see a bill GSTIN with no party behind it.
            Save(TransactionType.Sale, null, "29", "P1", "Rice", "10061010", "KGS", GSTTaxSlabEnum.Tax5, 10, 100, 5);
            var list = ListForReport();
            list.Single().Head.GSTNumber = "29AABCU9603R1ZJ";

            var service = _services.GetRequiredService<IGSTR1OfflineJsonService>();
            var hsn = service.GetHSNData(list);

            Assert.Equal("Rice", Assert.Single(hsn.hsn_b2b).desc);
            Assert.Empty(hsn.hsn_b2c);
            Assert.Equal("29AABCU9603R1ZJ", Assert.Single(service.GetB2BInvoices(list)).ctin);
        }

        [Fact]
        public void Cancelled_sales_stay_out_of_the_nil_rated_and_B2C_HSN_sums_and_each_rate_of_a_code_has_its_own_HSN_row()
        {
            // Totals after Save are 210, 118, 2100 and 300. The 2100 sugar sale and the 300
            // zero-rate rice sale are then marked cancelled, in the listed copies only.
            Save(TransactionType.Sale, "R3", "27", "P3", "Sugar", "17011490", "KGS", GSTTaxSlabEnum.Tax5, 5, 40, 5);
            Save(TransactionType.Sale, "R3", "27", "P3", "Sugar", "17011490", "KGS", GSTTaxSlabEnum.Tax18, 1, 100, 18);
            Save(TransactionType.Sale, "R3", "27", "P3", "Sugar", "17011490", "KGS", GSTTaxSlabEnum.Tax5, 50, 40, 5);
            Save(TransactionType.Sale, "R3", "27", "P1", "Rice", "10061010", "KGS", GSTTaxSlabEnum.Tax0, 10, 30, 0);
            var list = ListForReport();
            foreach (var head in list.Where(x => x.Head.TotalPrice == 2100 || x.Head.TotalPrice == 300))
                head.Head.IsCancelledInvoice = true;

            var service = _services.GetRequiredService<IGSTR1OfflineJsonService>();

            // The only zero-rate sale is cancelled, so the nil-rated amounts sum to 0.
            Assert.Equal(0m, service.GetNilRatedInvoice(list, TransactionType.Sale).inv.Sum(x => x.nil_amt));
            var rows = service.GetHSNData(list).hsn_b2c.OrderBy(x => x.rt).ToList();
            // Sugar at 5% keeps only the 210 sale: qty 5, taxable 200, CGST 5. With the cancelled
            // 2100 sale included it would show qty 55. Sugar at 18% gets its own row: qty 1,
            // taxable 100, and CGST 9, half of the 18 tax.
            Assert.Equal(new[] { (5m, 5m, 200m, 5m), (18m, 1m, 100m, 9m) }, rows.Select(x => (x.rt, x.qty, x.txval, x.camt.Value)));
        }

        [Fact]
        public void An_interstate_walk_in_sale_of_exactly_2_5_lakh_is_reported_in_B2CS_and_not_B2CL()
        {
            // 195312.5 × 28 / 100 = 54687.5, so TotalPrice is exactly 250000. That does not exceed
            // the B2CL limit, so the sale belongs in B2CS.
            Save(TransactionType.Sale, "R2", "07", "P2", "Laptop", "84713010", "NOS", GSTTaxSlabEnum.Tax28, 1, 195312.5m, 28);
            var list = ListForReport();

            var service = _services.GetRequiredService<IGSTR1OfflineJsonService>();
            Assert.Empty(service.GetB2CLInvoices(list));
            Assert.Equal("07", Assert.Single(service.GetB2CSInvoicesForOfflineJson(list)).pos);
        }

        [Fact]
        public void A_B2B_buyer_block_without_invoices_keeps_the_other_GSTR1_file_messages()
        {
            // The header GSTIN is the company's in lower case, and the B2B block has a ctin but no
            // inv. The format message must still come through despite the missing invoices.
            var messages = _services.GetRequiredService<IValidationOfflineJson>().ValidationRuleForJson("{\"gstin\":\"27aapfu0939f1zv\",\"b2b\":[{\"ctin\":\"29AABCU9603R1ZJ\"}]}");

            Assert.Contains("Invalid GSTIN format.", messages);
        }

        [Fact]
        public void A_buyer_with_a_wrong_GSTIN_stops_the_GSTR1_file()
        {
            var buyer = TableProvider<PartnerEntity>.List(x => x.Id == "R1").Single();
            // This differs from the registered number only in its last character. It is changed in
            // the database before the sales are saved, so the listing picks it up.
            buyer.GSTNumber = "29AABCU9603R1ZM";
            Assert.True(TableProvider<PartnerEntity>.Modify(buyer));
            SaveMonth();

            var result = Download(false, false, true);

            Assert.False(result.Success);
            Assert.Contains("Invalid GST Number : 29AABCU9603R1ZM", result.Error);
            // A failed validation leaves no GSTR-1 file anywhere under the report folder.
            Assert.Empty(Directory.GetFiles(CommonInfo.ReportFolderPath, Gstr1FileName, SearchOption.AllDirectories));
        }

        [Fact]
        public void A_B2CL_invoice_number_given_twice_is_reported_whatever_its_place_of_supply_group()
        {
            // The offline JSON model takes the date as a string in the program's date format; the
            // upload model below takes a DateTime.
            string day = _date.ToString(Constant.DATE_FORMAT);
            // In the offline case INV-7 repeats inside one place-of-supply group. In the upload
            // case INV-7 sits in group 07 and again in group 29, so the check must look across
            // groups.
            var offline = new List<B2CLInvoiceOfflineJson>
            {
                new B2CLInvoiceOfflineJson { pos = "07", b2cl = new List<InvoiceBaseOfflineJson> { new InvoiceBaseOfflineJson { inum = "INV-7", idt = day }, new InvoiceBaseOfflineJson { inum = "INV-7", idt = day } } },
                new B2CLInvoiceOfflineJson { pos = "29", b2cl = new List<InvoiceBaseOfflineJson> { new InvoiceBaseOfflineJson { inum = "INV-8", idt = day } } },
            };
            var upload = new List<B2CLInvoice>
            {
                new B2CLInvoice { pos = "07", b2cl = new List<InvoiceBase> { new InvoiceBase { inum = "INV-7", idt = _date }, new InvoiceBase { inum = "INV-8", idt = _date } } },
                new B2CLInvoice { pos = "29", b2cl = new List<InvoiceBase> { new InvoiceBase { inum = "INV-7", idt = _date } } },
            };

            Assert.Contains("Duplicate invoice number INV-7", _services.GetRequiredService<IValidationOfflineJson>().ValidationRuleForB2CL(_date.Month, _date.Year, offline));
            Assert.Contains("Duplicate invoice number INV-7", _services.GetRequiredService<IValidation>().ValidationRuleForB2CL(_date.Month, _date.Year, upload));
        }

        [Fact]
        public void Sales_report_zips_the_spreadsheets_and_keeps_the_GSTR_files_beside_them()
        {
            SaveMonth();

            var result = Download(true, false, false);

            Assert.True(result.Success, result.Error);
            // In this mode Result.Error is the report folder, and the zip sits beside it under the
            // same name plus .zip.
            using var zip = ZipFile.OpenRead(result.Error + ".zip");
            var names = zip.Entries.Select(x => x.Name).ToList();
            foreach (var sheet in new[] { "_B2B", "_B2C", "_B2BHSNWise", "_B2CHSNWise" })
                Assert.Contains(names, x => x.StartsWith("Sale_Report" + sheet + CommonInfo.TimePostFix) && x.EndsWith(".xlsx"));
            Assert.Contains(Gstr1FileName, names);
            Assert.True(File.Exists(Path.Combine(result.Error, Gstr1FileName)));
            // The GSTR files stay in the folder after zipping. Only the GSTR-1 file is checked
            // inside the zip, and both are checked in the folder.
            Assert.True(File.Exists(Path.Combine(result.Error, $"GSTR3B_{_date.Month}_{_date.Year}.json")));
        }

        [Fact]
        public void Tally_sheet_has_a_row_per_item_of_the_registered_buyers_bills()
        {
            SaveMonth();

            var result = Download(false, true, false);

            Assert.True(result.Success, result.Error);
            using var stream = File.OpenRead(Path.Combine(result.Error, "Sale_Report_B2BTally" + CommonInfo.TimePostFix + ".xlsx"));
            var sheet = new XSSFWorkbook(stream).GetSheet("Sheet1");
            // Each row becomes its cells 2 to 11 joined by '|', with a missing cell giving an
            // empty field, so a whole row is compared in one assertion.
            var rows = Enumerable.Range(0, sheet.LastRowNum + 1).Select(i => sheet.GetRow(i))
                .Select(row => string.Join("|", Enumerable.Range(2, 10).Select(c => row.GetCell(c)?.ToString()))).ToList();
            Assert.Equal("Party Name|Sales Ledger|Item Name|Item Qty|Item Rate|Per|Item Basci Amt|SGST|CGST|Total Amount", rows[0]);
            // The rice bill to R1: 10 at 100, 1000 basic, the 50 of tax shown as 25 SGST and 25
            // CGST, and 1050 in total.
            Assert.Equal("Buyer Traders|Sales AC|Rice|10.0|100.0|KGS|1000|25|25|1050", rows[1]);
        }

        [Fact]
        public void GSTR1_upload_and_file_send_the_month_s_figures_to_the_provider()
        {
            SaveMonth();
            var from = new DateTime(_date.Year, _date.Month, 1);
            // Cast to the concrete class so ErrorMessages can be read after the two calls.
            var api = (GSTR1API)_services.GetRequiredService<IGSTR1API>();

            // The month is listed by date range here, not through the screen's listing that the
            // other tests use.
            var list = _transactions.ListHeadByDateAndTransactionType(from, from.AddMonths(1).AddSeconds(-1));
            // Upload runs before file. The server store keeps every request, and the last save and
            // file bodies are the ones checked.
            api.UploadGSTR1(_date.Month, _date.Year, list).Wait();
            api.FileGSTR1(_date.Month, _date.Year, list).Wait();

            Assert.Empty(api.ErrorMessages);
            var saved = _server.Store.Returns.Last(x => x.Form == "gstr1" && x.Action == "save").Body;
            Assert.Equal(("27AAPFU0939F1ZV", _date.ToString("MMyyyy")), ((string)saved["gstin"], (string)saved["fp"]));
            Assert.Equal("29AABCU9603R1ZJ", (string)saved["b2b"][0]["ctin"]);
            var b2b = saved["b2b"][0]["b2b"][0];
            Assert.Equal((1050m, 1000m, 50m), ((decimal)b2b["val"], (decimal)b2b["items"][0]["itm_det"][0]["txval"], (decimal)b2b["items"][0]["itm_det"][0]["iamt"]));
            Assert.Equal("07", (string)saved["b2cl"][0]["pos"]);
            Assert.Equal(354000m, (decimal)saved["b2cl"][0]["b2cl"][0]["val"]);
            var b2cs = saved["b2cs"][0];
            Assert.Equal(("27", 200m, 5m, 5m), ((string)b2cs["pos"], (decimal)b2cs["txval"], (decimal)b2cs["camt"], (decimal)b2cs["samt"]));
            var filed = _server.Store.Returns.Last(x => x.Form == "gstr1" && x.Action == "file").Body["sec_sum"];
            // The sec_sum entries come in the order B2B, B2CL, B2CS, with taxable totals 1000,
            // 300000 and 200. The B2CS entry's tax of 10 is 5 CGST plus 5 SGST.
            Assert.Equal(new[] { 1000m, 300000m, 200m }, filed.AsArray().Select(x => (decimal)x["ttl_val"]));
            Assert.Equal((5m, 5m, 10m), ((decimal)filed[2]["ttl_cgst"], (decimal)filed[2]["ttl_sgst"], (decimal)filed[2]["ttl_tax"]));
        }
    }
}
