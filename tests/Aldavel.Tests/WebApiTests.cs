/*
 * Integration tests that drive the BusinessLayer API classes over HTTP against an in-process web
 * server. The constructor finds a free loopback port, starts the server over a new temporary
 * folder, points the three base-URL app settings in the test host's config file at that port, and
 * selects company C1. Dispose stops the server and then undoes each process-wide change. xUnit
 * builds a new instance for every test, so each test gets its own server and database folder. The
 * config file and CommonInfo are process-wide, so these tests rely on not running at the same
 * time.
 */
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using BusinessLayer;
using BusinessLayer.API;
using BusinessLayer.Services;
using Common;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.TableEntity;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Caching.Memory;
using PagingControlProject;
using UnitOfWorkDemo.Core.Models.Client;
using WebApi;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// Multi-user mode: the BusinessLayer *API classes against the web API stand-in, started on 127.0.0.1 with a
    /// free port over a database in a folder of its own; company C1 is selected. The base URLs in the test's own
    /// copy of the settings point at that port.
    /// </summary>
    public class WebApiTests : IDisposable
    {
        /// <summary>
        /// All three keys get the same local address, so the tests work whichever of them the API
        /// classes read. Each key must already exist in the config file, because SetBaseUrls reads
        /// its Value without a null check.
        /// </summary>
        private static readonly string[] BaseUrlKeys = { "BaseURLAldavelWebAPILocal", "BaseURLAldavelWebAPITest", "BaseURLAldavelWebAPIProd" };
        /// <summary>
        /// A Guid in the name gives every test instance its own folder for the server's database.
        /// Dispose deletes the folder and everything in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "aldavel-" + Guid.NewGuid());
        /// <summary>
        /// Captured when the instance is created so that Dispose can write this value back into
        /// CommonInfo after the test.
        /// </summary>
        private readonly string _systemFilePath = CommonInfo.SystemFilePath;
        /// <summary>
        /// Holds the original value of each base-URL key. It is filled only on the first
        /// SetBaseUrls call and read back on the second.
        /// </summary>
        private readonly Dictionary<string, string> _baseUrls = new();
        private readonly WebApplication _server;
        /// <summary>
        /// One FileConfig and one memory cache are shared by every API object a test builds, so
        /// cached data lives only as long as this test instance.
        /// </summary>
        private readonly FileConfig _fileConfig = new FileConfig();
        private readonly IMemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        public WebApiTests()
        {
            // Port 0 makes the operating system choose a free loopback port. Its number is read
            // back and the listener is stopped so the server can bind to that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = WebApiServer.Create(port, _folder);
            // Blocks until the server is listening, so no API call is made before it can answer.
            _server.StartAsync().Wait();
            // The trailing slash is part of the base URL that APIPath and the API classes build
            // on.
            SetBaseUrls(key => "http://127.0.0.1:" + port + "/");
            // Tests create their rows with CompanyId "C1" and expect listings to report it, so
            // this selection must be in place before any test body runs.
            new CommonFuncDI().SetSelectedCompanyId("C1");
        }

        public void Dispose()
        {
            // The server stops first, so no request can be touching the database while the files
            // are removed.
            _server.StopAsync().Wait();
            // Writes the saved original values back. TryAdd in SetBaseUrls leaves _baseUrls
            // unchanged on this second call.
            SetBaseUrls(key => _baseUrls[key]);
            // Removes the settings file at the shared path, so no company or client choice made
            // during the test carries over into the next one.
            File.Delete(CommonInfo.DB_SETTING_FILE_PATH);
            CommonInfo.SystemFilePath = _systemFilePath;
            CommonInfo.ClientId = null;
            CommonInfo.IsSeparatePartyForEveryCompany = CommonInfo.IsSeparateProductsForEveryCompany = false;
            // Microsoft.Data.Sqlite keeps pooled connections, and their database files stay open.
            // Clearing the pools releases them so the folder can be deleted.
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        private void SetBaseUrls(Func<string, string> value)
        {
            // Opens testhost.dll.config from the output directory, which is the config file of the
            // test host process that ConfigurationManager reads app settings from.
            var config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppContext.BaseDirectory, "testhost.dll.config") }, ConfigurationUserLevel.None);
            foreach (string key in BaseUrlKeys)
            {
                // TryAdd keeps only the first value seen for each key. On the constructor call it
                // records the original; on the Dispose call the existing entry stays, so the
                // original is not overwritten by the test URL.
                _baseUrls.TryAdd(key, config.AppSettings.Settings[key].Value);
                // The delegate receives the key. The constructor ignores it, and Dispose uses it
                // to look up that key's saved value.
                config.AppSettings.Settings[key].Value = value(key);
            }
            // Save writes the file, and RefreshSection makes the next AppSettings read load it
            // again from disk rather than use the values already cached for the process.
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Builds a fresh transactions API for each call. Null goes to the first and third
        /// parameters, and the shared FileConfig and cache are passed in.
        /// </summary>
        private ManageTransactionsAPI Transactions() => new ManageTransactionsAPI(null, _fileConfig, null, _cache, new APIPath(_fileConfig));

        /// <summary>
        /// Saves a one-row credit sale with GST to partner R1 for product P1 at 300 each. The
        /// caller must add P1 first. The total is quantity × 300, so quantity 2 gives 600. The
        /// receipt number is taken from NextReceiptNumber before saving. The returned head is the
        /// same object passed to the save, and callers read its Id afterwards.
        /// </summary>
        private TransactionHeadEntity SaveSale(ManageTransactionsAPI transactions, decimal quantity)
        {
            var head = new TransactionHeadEntity
            {
                TransactionType = TransactionType.Sale, PartnerId = "R1", PartyName = "Ravi", Date = DateTime.Now, InvoiceType = InvoiceType.Credit,
                MarkForGST = true, ReceiptNumber = transactions.NextReceiptNumber(TransactionType.Sale), TotalPrice = quantity * 300, Distance = 450
            };
            var body = new List<TransactionBodyListEntity> { new TransactionBodyListEntity(new TransactionBodyEntity { ProductId = "P1", Quantity = quantity, Price = 300 }, null) };
            // The save has to succeed here, so a failing sale stops the calling test at this
            // point.
            Assert.True(transactions.AddOrModifyTransaction(head, body));
            return head;
        }

        [Fact]
        public void Every_route_reader_finds_all_its_keys_and_APIPath_fills_every_placeholder()
        {
            // Finds the route readers by reflection: the types in the BusinessLayer.Services
            // namespace whose names begin with ConfigRead.
            var readers = typeof(ConfigReadTransaction).Assembly.GetTypes()
                .Where(t => t.Namespace == "BusinessLayer.Services" && t.Name.StartsWith("ConfigRead")).ToList();
            // The count is fixed at ten, so adding or removing a reader means changing this
            // number.
            Assert.Equal(10, readers.Count);
            foreach (var reader in readers)
            {
                // Each reader needs a public parameterless constructor for
                // Activator.CreateInstance.
                object config = Activator.CreateInstance(reader);
                // Every public string property must come back non-empty. The failure message names
                // the reader and property, for example ConfigReadTransaction.X.
                foreach (var property in reader.GetProperties().Where(p => p.PropertyType == typeof(string)))
                    Assert.False(string.IsNullOrEmpty((string)property.GetValue(config)), reader.Name + "." + property.Name);
            }

            var apiPath = new APIPath(new FileConfig());
            foreach (string path in new[] { apiPath.GetAPIPathForProducts("Rice 5kg", 0, 20),
                apiPath.GetAPIPathForProductSearchWithCategory(20, 10, "c1", "s1", "rice", "company1") })
            {
                // A leftover "{" means a route template still has a placeholder that APIPath did
                // not fill.
                Assert.DoesNotContain("{", path);
                Assert.Equal("127.0.0.1", new Uri(path).Host);
            }
        }

        [Fact]
        public void A_client_adds_a_user_who_then_logs_in_and_a_wrong_password_is_refused()
        {
            var login = new ManageLoginAPI(null, _fileConfig, _cache);
            var client = login.AddClient(new ClientPost { MobileNumber = "9876543210", Password = "owner", Name = "Shree Stores", UserId = "shree", SoftwareType = SoftwareType.Standarad });
            // The licence dates are set directly through ClientProvider, because the server
            // refuses them from a caller, as the next test shows.
            var stored = ClientProvider.List(x => x.Id == client.ClientId).Single();
            (stored.StartDateForDesktopSoft, stored.ExpiryDateForDesktopSoft) = (DateTime.Today, DateTime.Today.AddDays(365));
            Assert.True(ClientProvider.Modify(stored));
            // AddUser needs the client in CommonInfo, so the client is set before the user is
            // added.
            CommonInfo.ClientId = client.ClientId;
            Assert.True(login.AddUser("ravi", "secret", RoleEnum.User));
            Assert.True(new ManageCompanyInformationAPI(null, _fileConfig, null, _cache).NewCompany(new CompanyInformationEntity { Name = "Shree Stores Pune", Mobile = "9876543210" }));

            // A wrong password gives null rather than throwing.
            Assert.Null(login.Login("ravi", "wrong", out _));
            Assert.False(login.IsValidPassword("admin", "wrong"));
            ClientDTO logged = login.Login("ravi", "secret", out RoleEnum role);
            // The dates set above are today and today plus 365, which gives 365 remaining days and
            // a licence that is not expired.
            Assert.Equal((client.ClientId, false, 365), (logged.Id, logged.IsExpired, logged.RemainingDays));
            Assert.Equal("Shree Stores Pune", logged.CompanyDTOs.Single().Name);
            Assert.Equal("ravi", login.LoginedUser);
            // Only the added user is expected, so creating the client puts no other row into this
            // listing.
            Assert.Equal(new[] { "ravi" }, login.ListUsers(true).Select(x => x.Username));

            // Once the settings hold the client, a user signs in with the company's details and keeps their role.
            new CommonFuncDI().SetClientId(client.ClientId.Value);
            // The same user signs in again after the client is stored through CommonFuncDI.
            login.Login("ravi", "secret", out role);
            Assert.Equal(RoleEnum.User, role);
            // Signing in with the client's mobile number and owner password yields the Admin role.
            login.Login("9876543210", "owner", out role);
            Assert.Equal(RoleEnum.Admin, role);
        }

        [Fact]
        public void The_server_refuses_a_licence_date_from_a_caller()
        {
            var login = new ManageLoginAPI(null, _fileConfig, _cache);
            var post = new ClientPost { MobileNumber = "9876543210", Password = "owner", Name = "Shree Stores", UserId = "shree", SoftwareType = SoftwareType.Standarad };
            // A post carrying a licence expiry date must throw the base Exception type itself,
            // because Assert.Throws checks the exact type.
            Assert.Throws<Exception>(() => login.AddClient(new ClientPost { MobileNumber = post.MobileNumber, ExpiryDateForDesktopSoft = DateTime.Today.AddDays(365) }));
            var client = login.AddClient(post);
            CommonInfo.ClientId = client.ClientId;
            Assert.True(login.AddUser("ravi", "secret", RoleEnum.User));

            // An update that sets keys or licence dates is refused with an exception.
            Assert.Throws<Exception>(() => login.UpdateClient(new ClientUpdate { Id = client.ClientId.Value, MobileNumber = post.MobileNumber, Password = post.Password,
                Name = post.Name, Key = "MADE-UP", KeyForDesktop = "MADE-UP", StartDateForDesktopSoft = DateTime.Today, ExpiryDateForDesktopSoft = DateTime.Today.AddDays(365) }));
            // The same update without those fields succeeds, and changing the password is allowed.
            Assert.True(login.UpdateClient(new ClientUpdate { Id = client.ClientId.Value, MobileNumber = post.MobileNumber, Password = "new", Name = post.Name }));

            ClientDTO logged = login.Login("ravi", "secret", out _);
            // No licence dates were ever set for this client, so it reports expired with 0
            // remaining days.
            Assert.Equal((client.ClientId, true, 0), (logged.Id, logged.IsExpired, logged.RemainingDays));
        }

        [Fact]
        public async Task A_party_is_added_once_by_its_name_and_listed()
        {
            var partners = new ManagePartnersAPI(null, _fileConfig);

            Assert.True(partners.NewPartner(new PartnerEntity { Name = "Ravi Traders", Customer = true, OpeningBalance = 100, ReceivePay = ReceivePayType.Receive }));
            // A second partner with the same name gives false and adds no row, so the later
            // listing has exactly one match.
            Assert.False(partners.NewPartner(new PartnerEntity { Name = "Ravi Traders", Customer = true }));

            // The lowercase search "ravi" finds "Ravi Traders", so the search does not depend on
            // letter case.
            var listed = await partners.ListPartners("ravi", 0, 10, new SortData());
            // The company comes from the C1 selection made in the constructor.
            Assert.Equal(("Ravi Traders", "C1", 100m), (listed.Single().Name, listed.Single().CompanyId, listed.Single().OpeningBalance));
            Assert.Equal(listed.Single().Id, partners.GetParty(listed.Single().Id).Single().Id);
            Assert.True(partners.NewPartner(new PartnerEntity { Name = "R&B Traders", Customer = true }));
            // The ampersand must reach the server intact, so this checks that the search text is
            // escaped on its way through the URL.
            Assert.Equal(new[] { "R&B Traders" }, partners.ListPartners("r&b").Select(x => x.Name));
        }

        [Fact]
        public void A_product_added_through_the_server_is_found_with_its_remaining_quantity()
        {
            var products = new ManageProductsAPI(null, _fileConfig, new APIPath(_fileConfig), _cache);

            // Opening stock 7 with no transactions means the remaining quantity should equal the
            // opening stock.
            Assert.True(products.NewProduct(new ProductListEntity { Name = "Basmati Rice 5kg", OpeningStock = 7, SellPriceA = 450, BatchNumber = "BR-1" }));

            var found = Transactions().ListProductsWithRemainingQuantity(null, null, "basmati", 0, 10, new SortData());
            Assert.Equal(("Basmati Rice 5kg", 7m), (found.Single().Name, found.Single().RemainingQuantity));
            // A search with no match gives an empty list, not null.
            Assert.Empty(Transactions().ListProductsWithRemainingQuantity(null, null, "wheat", 0, 10, new SortData()));
        }

        [Fact]
        public void A_product_edited_on_the_product_screen_keeps_the_new_price_and_its_category_and_tax()
        {
            var products = new ManageProductsAPI(null, _fileConfig, new APIPath(_fileConfig), _cache);
            var category = new ProductCategoryEntity { Id = "K1", Category = "Rice" };
            // The product is created with category K1 and a 5% tax slab.
            Assert.True(products.NewProduct(new ProductListEntity { Name = "Basmati Rice 5kg", SellPriceA = 450, GSTTaxSlab = GSTTaxSlabEnum.Tax5 }, category, null));
            var product = products.ListProducts("basmati").Single();

            product.SellPriceA = 480;
            // The first edit passes the category again along with the new price.
            Assert.True(products.ModifyProduct(product, category, null));
            product.MRP = 520;
            // The second edit passes no category, and the final check shows that K1 and the tax
            // slab survive it.
            Assert.True(products.ModifyProduct(product));

            var saved = products.GetProductById(product.Id).Single();
            Assert.Equal((480m, 520m, "K1", GSTTaxSlabEnum.Tax5), (saved.SellPriceA, saved.MRP, saved.CategoryId, saved.GSTTaxSlab));
        }

        [Fact]
        public async Task Each_company_of_a_client_with_separate_parties_lists_its_own_and_another_client_only_its_own()
        {
            var login = new ManageLoginAPI(null, _fileConfig, _cache);
            var companies = new ManageCompanyInformationAPI(null, _fileConfig, null, _cache);
            var partners = new ManagePartnersAPI(null, _fileConfig);
            // Sets up one company. It can first register a new client, then creates the company,
            // selects it by looking up its Id by name, and sets the separate-parties flag. Company
            // names must be unique in the table for Single to succeed.
            string Company(string name, string mobile, bool newClient, bool separateParties)
            {
                if (newClient)
                    CommonInfo.ClientId = login.AddClient(new ClientPost { MobileNumber = mobile, Password = "owner", Name = name, UserId = mobile,
                        SoftwareType = SoftwareType.Standarad }).ClientId;
                Assert.True(companies.NewCompany(new CompanyInformationEntity { Name = name, Mobile = mobile }));
                new CommonFuncDI().SetSelectedCompanyId(TableProvider<CompanyInformationEntity>.List(x => x.Name == name).Single().Id);
                CommonInfo.IsSeparatePartyForEveryCompany = separateParties;
                return CommonInfo.SelectedCompanyId;
            }
            Company("Shree Nashik", "9876543210", true, true);
            Assert.True(partners.NewPartner(new PartnerEntity { Name = "Nashik Party", Customer = true }));
            // Pune shares the Nashik client, and both have separate parties, so Pune's listing
            // must leave out Nashik Party.
            string pune = Company("Shree Pune", "9876543210", false, true);
            Assert.True(partners.NewPartner(new PartnerEntity { Name = "Pune Party", Customer = true }));
            Assert.Equal(new[] { "Pune Party" }, (await partners.ListPartners("", 0, 10, new SortData())).Select(x => x.Name));

            // A second client with separate parties switched off must still see only its own
            // partner, not those of the first client.
            Company("Other Stores", "9000000001", true, false);
            Assert.True(partners.NewPartner(new PartnerEntity { Name = "Other Party", Customer = true }));
            Assert.Equal(new[] { "Other Party" }, partners.ListPartners("").Select(x => x.Name));

            // CommonInfo still holds the second client with the flag off. Only the selected
            // company is switched back to Pune here.
            new CommonFuncDI().SetSelectedCompanyId(pune);
            Assert.Equal(new[] { "Pune Party" }, partners.ListCustomers().Select(x => x.Name));
        }

        [Fact]
        public void A_sale_saved_through_the_server_keeps_its_rows_and_the_next_number_follows_it()
        {
            // Product P1 with opening stock 5 is written straight through TableProvider rather
            // than through the API.
            TableProvider<ProductEntity>.Add(new ProductEntity { Id = "P1", Name = "Rice 5kg", OpeningStock = 5, SellPriceA = 300, CompanyId = "C1" });
            var transactions = Transactions();
            string first = transactions.NextReceiptNumber(TransactionType.Sale);
            // In an empty database the sale series starts at the type prefix followed by 0001.
            Assert.Equal(CommonFunc.GetPrefix(TransactionType.Sale) + "0001", first);

            var sale = SaveSale(transactions, 2);

            Assert.False(string.IsNullOrEmpty(sale.Id));
            Assert.Equal(2, transactions.ListBody(sale.Id).Single().Body.Quantity);
            Assert.Equal(CommonFunc.GetPrefix(TransactionType.Sale) + "0002", transactions.NextReceiptNumber(TransactionType.Sale));
            // Opening stock 5 minus the 2 sold leaves 3.
            Assert.Equal(3, transactions.GetRemainingQuantity("P1"));
        }

        [Fact]
        public void A_purchase_saved_and_edited_through_the_server_keeps_each_row_s_own_codes()
        {
            TableProvider<ProductEntity>.Add(new ProductEntity { Id = "P1", Name = "Rice 5kg", OpeningStock = 5, SellPriceA = 300, CompanyId = "C1" });
            var transactions = Transactions();
            // Builds a purchase row for one unit of P1 that carries one product code.
            TransactionBodyListEntity Row(string code) => new TransactionBodyListEntity(new TransactionBodyEntity { ProductId = "P1", Quantity = 1, Price = 250 }, null)
            { ProductCode = new List<TransactionProductCodeEntity> { new TransactionProductCodeEntity { ProductCode = code } } };
            var purchase = new TransactionHeadEntity { TransactionType = TransactionType.Purchase, PartnerId = "R1", Date = DateTime.Now };
            // The codes are joined per row and sorted, so the check ignores row order but still
            // shows which codes belong to which row.
            IEnumerable<string> RowCodes() => transactions.ListBody(purchase.Id).Select(x => string.Join(",", x.ProductCode.Select(c => c.ProductCode))).OrderBy(x => x);

            Assert.True(transactions.AddOrModifyTransaction(purchase, new List<TransactionBodyListEntity> { Row("SN1"), Row("SN2") }));
            Assert.Equal(new[] { "SN1", "SN2" }, RowCodes());
            // The first save filled purchase.Id, so this call edits the purchase using the rows
            // read back from the server.
            Assert.True(transactions.AddOrModifyTransaction(purchase, transactions.ListBody(purchase.Id)));
            // After the edit each row still has its own single code, with none lost, merged or
            // duplicated.
            Assert.Equal(new[] { "SN1", "SN2" }, RowCodes());
        }

        [Fact]
        public void A_payment_against_a_sale_edited_through_the_server_saves_only_the_payment_and_an_unknown_delete_is_refused()
        {
            TableProvider<ProductEntity>.Add(new ProductEntity { Id = "P1", Name = "Rice 5kg", OpeningStock = 5, SellPriceA = 300, CompanyId = "C1" });
            var transactions = Transactions();
            var sale = SaveSale(transactions, 1);
            var payment = new TransactionHeadEntity { TransactionType = TransactionType.Payment, PartnerId = "R1", PartyName = "Ravi", Date = DateTime.Now, TotalPrice = 100,
                ReceiptNumber = transactions.NextPaymentNumber(true), ReferenceReceiptNumber = sale.ReceiptNumber, ReferenceTransactionType = TransactionType.Sale };
            // One empty row is sent with the payment.
            var row = new List<TransactionBodyListEntity> { new TransactionBodyListEntity { Body = new TransactionBodyEntity(), Product = new ProductEntity() } };
            // The third argument is the sale head read back from the server, which the payment
            // refers to.
            Assert.True(transactions.AddOrModifyTransaction(payment, row, transactions.GetHeadWithId(sale.Id)));

            // The payment is read back so that it carries its Id, which makes the next save an
            // edit.
            payment = transactions.ListHead(TransactionType.Payment).Single().Head;
            payment.TotalPrice = 150;
            Assert.True(transactions.AddOrModifyTransaction(payment, row, transactions.GetHeadWithId(sale.Id)));

            Assert.Equal(150, transactions.ListHead(TransactionType.Payment).Single().Head.TotalPrice);
            // Only the sale and the payment exist afterwards, so the edit added no further head.
            Assert.Equal(new[] { sale.Id, payment.Id }.Order(), transactions.ListHeadAll().Select(x => x.Head.Id).Order());
            // Removing an Id that does not exist gives false rather than throwing.
            Assert.False(transactions.RemoveTransaction(new TransactionHeadEntity { Id = "none" }));
        }

        [Fact]
        public async Task A_summary_document_is_numbered_in_its_type_s_series_reopened_with_its_rows_edited_and_deleted()
        {
            var summaries = new ManageTransactionsSummaryAPI(null, _fileConfig, null, _cache);
            async Task<TransactionSummaryHeadEntity> Save(TransactionSummaryType type, string invoiceNumber)
            {
                // Each document takes its receipt number from the next number in its own type's
                // series.
                var head = new TransactionSummaryHeadEntity { TransactionType = type, Date = DateTime.Now, ReceiptNumber = await summaries.NextReceiptNumberAsync(type), NoOfEntries = 1, TotalValue = 1180, TaxableValue = 1000 };
                var body = new List<TransactionSummaryBodyListEntity> { new TransactionSummaryBodyListEntity(new TransactionSummaryBodyEntity
                    { GSTIN = "27AAAPL1234C1Z5", InvoiceNumber = invoiceNumber, PartyName = "Ravi", TotalValue = 1180, TaxableValue = 1000, GSTTaxSlab = GSTTaxSlabEnum.Tax18 }) };
                // The API's ErrorMessage is used as the assertion message, so a failed save shows
                // the server's reason.
                Assert.True(await summaries.AddOrModifyTransactionAsync(head, body), summaries.ErrorMessage);
                return head;
            }
            var first = await Save(TransactionSummaryType.B2B, "A-7");
            var second = await Save(TransactionSummaryType.B2B, "A-8");
            var b2c = await Save(TransactionSummaryType.B2C, "C-1");

            // The second B2B number is the first one incremented.
            Assert.Equal(CommonFunc.IncreamentReceiptNumber(TransactionSummaryType.B2B, first.ReceiptNumber), second.ReceiptNumber);
            // B2C starts its own series from nothing, unaffected by the two B2B documents saved
            // before it.
            Assert.Equal(CommonFunc.IncreamentReceiptNumber(TransactionSummaryType.B2C, null), b2c.ReceiptNumber);
            Assert.Equal(new[] { first.Id, second.Id }.Order(), (await summaries.ListHead<DateTime>(0, 10, new SortData(), TransactionSummaryType.B2B)).Select(x => x.Head.Id).Order());

            var rows = summaries.ListBody(first.Id);
            Assert.Equal(("A-7", 1000m, GSTTaxSlabEnum.Tax18), (rows.Single().Body.InvoiceNumber, rows.Single().Body.TaxableValue, rows.Single().Body.GSTTaxSlab));

            // The existing row is edited and a new row is added, and the header total is changed
            // to 1600, which is 1100 plus 500.
            rows.Single().Body.TaxableValue = 1100;
            rows.Add(new TransactionSummaryBodyListEntity(new TransactionSummaryBodyEntity { InvoiceNumber = "A-9", TaxableValue = 500, GSTTaxSlab = GSTTaxSlabEnum.Tax5 }));
            first.TaxableValue = 1600;
            // The edit is saved through the same AddOrModifyTransactionAsync method that created
            // the document.
            Assert.True(await summaries.AddOrModifyTransactionAsync(first, rows), summaries.ErrorMessage);
            Assert.Equal(new[] { ("A-7", 1100m), ("A-9", 500m) }, summaries.ListBody(first.Id).Select(x => (x.Body.InvoiceNumber, x.Body.TaxableValue.Value)).OrderBy(x => x.InvoiceNumber));
            Assert.Equal(1600m, (await summaries.ListHead<DateTime>(0, 10, new SortData(), TransactionSummaryType.B2B)).Single(x => x.Head.Id == first.Id).Head.TaxableValue);

            // Removing the head must also remove its rows, as the empty ListBody check after it
            // shows.
            Assert.True(summaries.RemoveTransaction(first));
            Assert.Equal(second.Id, (await summaries.ListHead<DateTime>(0, 10, new SortData(), TransactionSummaryType.B2B)).Single().Head.Id);
            Assert.Empty(summaries.ListBody(first.Id));
        }

        [Fact]
        public async Task An_e_way_bill_is_generated_for_a_sale_and_cancelled_once()
        {
            TableProvider<ProductEntity>.Add(new ProductEntity { Id = "P1", Name = "Rice 5kg", OpeningStock = 5, SellPriceA = 300, CompanyId = "C1" });
            var transactions = Transactions();
            var sale = SaveSale(transactions, 1);
            var eWayBills = new ManageEWayBillAPI(_fileConfig, new CommonFuncDI());

            // Generates an e-way bill from the sale made by SaveSale together with its rows read
            // back from the server.
            var bill = await eWayBills.GenerateEWayBill(sale, transactions.ListBody(sale.Id));

            Assert.Null(bill.ErrorMessage);
            // The number must be exactly twelve digits.
            Assert.Matches("^[0-9]{12}$", bill.EWayBillNumber);
            // Three days is the validity the server sets for a sale with Distance 450, which is
            // the value SaveSale gives.
            Assert.Equal(3, (bill.ValidUpto - bill.EwayBillDate).Days);
            // The bill number is written onto the sale's own head.
            Assert.Equal(bill.EWayBillNumber, transactions.GetSingleHeadById(sale.Id).Head.EWayBillNumber);

            var cancelled = await eWayBills.CancellEWayBill(bill.EWayBillNumber, sale.Id);
            Assert.True(cancelled.IsCancelledEWayBill);
            Assert.True(transactions.GetSingleHeadById(sale.Id).Head.IsCancelledEWayBill);
            // A second cancellation reports an ErrorMessage instead of throwing.
            Assert.NotNull((await eWayBills.CancellEWayBill(bill.EWayBillNumber, sale.Id)).ErrorMessage);
        }

        [Fact]
        public async Task An_invoice_pdf_is_read_into_a_purchase_with_its_rows()
        {
            // InvoiceImportTests.WriteInvoicePdf writes a PDF and returns its path. The finally
            // block removes the file even when an assertion fails.
            string pdfPath = InvoiceImportTests.WriteInvoicePdf();
            try
            {
                // The file is parsed as a purchase for company C1 under a new Guid.
                var parsed = await new ManageInvoiceAPI(_fileConfig, new CommonFuncDI()).ParseInvoice(pdfPath, TransactionType.Purchase, "C1", Guid.NewGuid());

                var head = parsed.TransactionHeadListEntity.Head;
                // The expected invoice number, date, party and rows are the ones written into that
                // PDF.
                Assert.Equal(("A25-0042", new DateTime(2025, 3, 5), "SHREE MEDICAL AGENCIES"), (head.InvoiceNumber, head.InvoiceDate, head.PartyName));
                Assert.Equal(new[] { ("PARACETAMOL 500 TAB", 10m, 18.20m, "B2401"), ("COUGH SYRUP", 4m, 70.00m, "CS-77") },
                    parsed.TransactionBodyListEntity.Select(x => (x.Body.ProductName, x.Body.Quantity, x.Body.Price, x.Body.BatchNumber)));
            }
            finally
            {
                File.Delete(pdfPath);
            }
        }
    }
}
