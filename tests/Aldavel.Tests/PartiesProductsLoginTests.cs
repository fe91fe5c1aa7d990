/*
 * Tests the party and product managers, the user login and the expiry-file licence check on a
 * fresh SQLite database from LocalDatabaseTest. xUnit builds a new instance for each test, so
 * every test gets its own database with company C1 selected. Between steps the only shared state
 * is what the database, the static CommonInfo flags and the expire settings file hold. The party
 * checks rely on name matching that ignores case. The licence checks rely on a missing,
 * hand-written, edited or future-dated expire file counting as expired.
 */
using System.ComponentModel;
using BusinessLayer;
using Common;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.TableEntity;
using PagingControlProject;
using QuaraLix;
using UnitOfWorkDemo.Infrastructure.Repositories;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>
    /// Single-user mode: parties, products, users and the licence check.
    /// </summary>
    public class PartiesProductsLoginTests : LocalDatabaseTest
    {
        public PartiesProductsLoginTests() : base("Parties")
        {
        }

        public override void Dispose()
        {
            // This runs before base.Dispose restores SystemFilePath and deletes the folder.
            // Resetting the static flag here keeps it from leaking into other tests when an
            // assertion stops a test before the test turns it off.
            File.Delete(CommonInfo.SETTING_FILE_PATH);
            CommonInfo.IsSeparatePartyForEveryCompany = false;
            base.Dispose();
        }

        [Fact]
        public async Task Parties_are_added_once_per_name_searched_paged_edited_and_removed()
        {
            var parties = new ManagePartners();
            Assert.True(parties.NewPartner(new PartnerEntity { Name = "Ravi Traders", Customer = true }));
            Assert.True(parties.NewPartner(new PartnerEntity { Name = "Anu Agencies", Supplier = true }));
            Assert.True(parties.NewPartner(new PartnerEntity { Name = "Ravi Stores", Customer = true, Supplier = true }));
            // This is refused as a duplicate of Ravi Traders: the match ignores case and the
            // trailing space, and a different Supplier flag does not make it a new party.
            Assert.False(parties.NewPartner(new PartnerEntity { Name = "ravi traders ", Supplier = true }));

            var ravi = Assert.Single(parties.GetPartyByName("RAVI TRADERS"));
            Assert.Single(parties.IsCustomerAlreadyExistByName("new", "Ravi Traders"));
            // Passing the party's own id leaves it out, so an edit that keeps the name is not a
            // clash. The dealer check finds nothing because Ravi Traders is only a customer.
            Assert.Empty(parties.IsCustomerAlreadyExistByName(ravi.Id, "Ravi Traders"));
            Assert.Empty(parties.IsDealerAlreadyExistByName("new", "Ravi Traders"));

            var byName = new SortData("Name", ListSortDirection.Descending) { PeopleType = PeopleType.Client };
            // PeopleType.Client keeps only customers, so Anu Agencies is left out and the two Ravi
            // names come back in descending name order.
            Assert.Equal(new[] { "Ravi Traders", "Ravi Stores" }, (await parties.ListPartners("ravi", 0, 10, byName)).Select(x => x.Name));
            // The second argument is a row offset, not a page number: skipping one of the two
            // matches leaves Ravi Stores.
            Assert.Equal(new[] { "Ravi Stores" }, (await parties.ListPartners("ravi", 1, 10, byName)).Select(x => x.Name));
            // Dealers are the suppliers, here Ravi Stores and Anu Agencies, again in descending
            // order. The empty search text matches every name.
            Assert.Equal(new[] { "Ravi Stores", "Anu Agencies" }, parties.ListDealers("", 0, 10, byName).Select(x => x.Name));
            Assert.Equal(new[] { "Ravi Stores", "Ravi Traders" }, parties.ListCustomers().Select(x => x.Name).OrderBy(x => x));

            ravi.Phone = "9876543210";
            ravi.Name = "Ravi Stores";
            // A rename to a name another party already holds is refused.
            Assert.False(parties.ModifyPartner(ravi));
            ravi.Name = "Ravi and Sons";
            Assert.True(parties.ModifyPartner(ravi));
            Assert.Equal("9876543210", Assert.Single(parties.GetParty(ravi.Id)).Phone);

            Assert.True(parties.DeletePartner(ravi));
            Assert.Empty(parties.GetParty(ravi.Id));
            // Three parties were added and one was deleted, which leaves two.
            Assert.Equal(2, parties.ListPartnersCount());
        }

        [Fact]
        public void With_separate_parties_a_company_sees_its_own_and_shared_parties()
        {
            var parties = new ManagePartners();
            Assert.True(parties.NewPartner(new PartnerEntity { Name = "Ravi Traders", Customer = true }));
            var shared = new PartnerEntity { Name = "Shared", Customer = true };
            Assert.True(parties.NewPartner(shared));
            // An empty CompanyId makes the party shared, and ModifyPartner stores that change.
            shared.CompanyId = "";
            Assert.True(parties.ModifyPartner(shared));
            CommonInfo.IsSeparatePartyForEveryCompany = true;
            new CommonFuncDI().SetSelectedCompanyId("C2");

            // C2 sees the shared party but not C1's Ravi Traders.
            Assert.Equal(new[] { "Shared" }, parties.ListPartners("").Select(x => x.Name));
            // This is allowed because the duplicate check only covers parties C2 can see, while
            // the shared name on the next line is still refused.
            Assert.True(parties.NewPartner(new PartnerEntity { Name = "Ravi Traders", Customer = true }));
            Assert.False(parties.NewPartner(new PartnerEntity { Name = "Shared", Customer = true }));
            Assert.Equal(2, parties.ListPartnersCount());

            CommonInfo.IsSeparatePartyForEveryCompany = false;
            // With the flag off, every company's parties are counted: two Ravi Traders plus Shared
            // make three.
            Assert.Equal(3, parties.ListPartnersCount());
        }

        [Fact]
        public void A_product_is_saved_with_its_batch_and_code_and_found_by_name_batch_and_code()
        {
            var products = new ManageProducts();
            var product = new ProductListEntity { Name = "Paracetamol", SellPriceA = 20, Unit = "PCS" };
            var batch = new BatchNumberEntity { BatchNo = "B-101", ExpiryDate = new DateTime(2027, 1, 31), SalePrice = 20 };
            var code = new ProductCodeEntity { Code = "8901234567890" };
            Assert.True(products.NewProduct(product, new List<ProductCodeEntity> { code }, new List<BatchNumberEntity> { batch }, new ProductCategoryEntity { Category = "Tablets" }, null));
            Assert.True(products.NewProduct(new ProductListEntity { Name = "Cough Syrup", SellPriceA = 60, Unit = "BTL" }));

            var found = Assert.Single(products.GetProductByName("para", 0, 10, null));
            // The name search matches part of the name, and its row carries the batch number and
            // expiry date saved with the product.
            Assert.Equal((product.Id, "B-101", new DateTime(2027, 1, 31)), (found.ProductId, found.BatchNumber, found.ExpiryDate));
            Assert.Equal("Tablets", Assert.Single(products.GetProductByCode("8901234567890", TransactionType.Sale)).Category);
            Assert.Single(products.GetProductByCode(product.Id, "8901234567890"));
            Assert.Single(products.GetProductByNameNBatchNumber("PARACETAMOL", "B-101"));
            // A code counts as taken when a product other than the given id owns it. For the owner
            // itself the check is false, so an edit of that product can keep its code.
            Assert.True(products.IsProductCodeAlreadyExist("8901234567890", "other"));
            Assert.False(products.IsProductCodeAlreadyExist("8901234567890", product.Id));
            // The name check ignores case, and the id passed matches no product, so Paracetamol is
            // found.
            Assert.Single(products.IsProductAlreadyExistByName("other", "paracetamol"));

            var page = new SortData("Name", ListSortDirection.Ascending, "");
            Assert.Equal(new[] { "Cough Syrup", "Paracetamol" }, products.ListProducts(0, 10, page).Select(x => x.Name));
            // The search text ignores case, so only Cough Syrup is counted.
            Assert.Equal(1, products.GetTotalProductsCount(new SortData("Name", ListSortDirection.Ascending, "SYRUP")));

            // Marking the code sold out hides it from sale look-ups, while purchase look-ups still
            // find it.
            code.IsSoldOut = true;
            Assert.True(products.ModifyProduct(product, new List<ProductCodeEntity> { code }));
            Assert.Empty(products.GetProductByCode("8901234567890", TransactionType.Sale));
            Assert.Single(products.GetProductByCode("8901234567890", TransactionType.Purchase));

            Assert.True(products.DeleteProduct(product));
            Assert.Empty(products.GetProductByBatchNumber("B-101"));
        }

        [Fact]
        public void A_user_added_logs_in_with_the_right_password_only()
        {
            var login = new UserLogin();
            Assert.True(login.IsEmptyUserDatabase());
            Assert.True(login.AddUser("ravi", "secret", RoleEnum.Manager));
            // A second user with an existing name is refused, whatever the password.
            Assert.False(login.AddUser("ravi", "other"));
            Assert.False(login.IsEmptyUserDatabase());

            Assert.Null(login.Login("ravi", "wrong", out RoleEnum role));
            // A failed login leaves LoginedUser empty and reports the User role.
            Assert.Equal(("", RoleEnum.User), (login.LoginedUser, role));
            Assert.NotNull(login.Login("ravi", "secret", out role));
            Assert.Equal(("ravi", RoleEnum.Manager), (login.LoginedUser, role));

            // After this change only the new password logs in, and the role passed as the text
            // Admin comes back as RoleEnum.Admin.
            Assert.True(login.ModifyUser("ravi", "secret", "ravi", "new", "new", "Admin"));
            Assert.Null(login.Login("ravi", "secret", out role));
            Assert.NotNull(login.Login("ravi", "new", out role));
            Assert.Equal(RoleEnum.Admin, role);
        }

        [Fact]
        public void Without_an_expire_file_the_software_is_expired_and_the_licence_server_refuses_every_key()
        {
            var keys = new InventoryKeyRepository(new GoogleSheetsHelper());
            var expire = new ExpireUsnigFile(keys, new SheetDetail("InventoryKey", "Trial", "sheet"));
            Assert.True(expire.IsExpired(DateTime.Now));
            Assert.Equal(0, expire.RemainingDays);

            // Every key repository call here returns null, empty or false. So the server check
            // reports expired, and a posted key cannot be read back.
            Assert.True(expire.IsExpireCheckServer(DateTime.Now, "ANY-KEY"));
            Assert.Null(keys.Get("ANY-KEY"));
            Assert.Empty(keys.GetByDeviceId("device", false));
            Assert.False(keys.Post(new GoogleSheetHelper.Models.InventoryKey { KeyValue = "NEW", StartDate = DateTime.Now, EndDate = DateTime.Now.AddDays(14) }));
            Assert.Null(keys.Get("NEW"));

            // The file the program writes after a key is accepted runs for the trial's days.
            expire.SoftwareType = SoftwareType.Trial;
            expire.Key = "K1";
            // The trial started ten days ago and four days remain, so it runs fourteen days and
            // has expired four days from now.
            expire.WriteExpireSettings(DateTime.Today.AddDays(-10));
            Assert.False(expire.IsExpired(DateTime.Now));
            Assert.Equal(4, expire.RemainingDays);
            Assert.True(expire.IsExpired(DateTime.Now.AddDays(4)));
            string key = null;
            expire.ReadDbSettingsFor("Key", ref key);
            Assert.Equal("K1", key);

            Assert.True(expire.DelteExpireSettingsFile());
            // Once the file is deleted, a new checker finds nothing and treats the software as
            // expired again.
            Assert.True(new ExpireUsnigFile(keys, new SheetDetail("InventoryKey", "Trial", "sheet")).IsExpired(DateTime.Now));
        }

        [Fact]
        public void A_hand_written_edited_or_future_dated_expire_file_is_expired()
        {
            var expire = new ExpireUsnigFile(new InventoryKeyRepository(new GoogleSheetsHelper()), new SheetDetail("InventoryKey", "Trial", "sheet"));
            string today = "StartDate=" + DateTime.Today.ToString("yyyy-MM-dd");
            // This file was written by hand with only a start date and a type, not by
            // WriteExpireSettings, and it counts as expired even though it starts today.
            File.WriteAllLines(expire._settingFile, new[] { today, "SoftwareType=License" });
            Assert.True(expire.IsExpired(DateTime.Now));
            Assert.Equal(0, expire.RemainingDays);

            expire.SoftwareType = SoftwareType.Trial;
            // A start date five years ahead is not accepted as a running trial.
            expire.WriteExpireSettings(DateTime.Today.AddYears(5));
            Assert.True(expire.IsExpired(DateTime.Now));
            Assert.Equal(0, expire.RemainingDays);

            // A lapsed trial the program wrote, its start date moved to today by hand.
            expire.WriteExpireSettings(DateTime.Today.AddDays(-20));
            // Only the StartDate line changes. A trial started today would still be running, yet
            // the edited file counts as expired.
            File.WriteAllLines(expire._settingFile, File.ReadAllLines(expire._settingFile).Select(x => x.StartsWith("StartDate=") ? today : x));
            Assert.True(expire.IsExpired(DateTime.Now));
            Assert.Equal(0, expire.RemainingDays);
        }
    }
}
