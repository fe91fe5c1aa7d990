/*
 * Exercises the single-user managers against a local SQLite database. The base class builds it
 * from the name the constructor passes, in a folder of its own exposed as _folder. The tests cover
 * adding, rejecting duplicate names, paging, searching, counting, editing and removal for
 * categories, sub-categories, barcodes, alternate units, companies, transaction settings, party
 * images and balance-sheet rows. Between steps they share static program state: CommonInfo's
 * selected company, which some tests switch with CommonFuncDI.SetSelectedCompanyId and set back to
 * C1, and the common_setting.xml file in the test folder. NoTransactions builds the transactions
 * dependency the company manager takes in.
 */
using System.ComponentModel;
using System.Reflection;
using BusinessLayer;
using BusinessLayer.Interface;
using Common;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.TableEntity;
using Microsoft.Data.Sqlite;
using PagingControlProject;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using Xunit;

// The tests set the program's static settings (CommonInfo.SystemFilePath, the selected company), so no two
// test classes run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Aldavel.Tests
{
    /// <summary>
    /// Single-user mode: the local managers the screens call, on a SQLite database that the
    /// settings file names, in a folder of its own. Company C1 is selected.
    /// </summary>
    public class LocalDataTests : LocalDatabaseTest
    {
        /// <summary>
        /// The first test expects CommonInfo.GetDatabaseName to return this name, and a
        /// LocalData.db file to appear in _folder.
        /// </summary>
        public LocalDataTests() : base("LocalData")
        {
        }

        [Fact]
        public void Creates_the_database_the_settings_file_names_and_it_is_new_until_a_company_is_saved()
        {
            // The name comes back without the .db extension that the file on disk carries.
            Assert.Equal("LocalData", CommonInfo.GetDatabaseName());
            Assert.True(File.Exists(Path.Combine(_folder, "LocalData.db")));
            // A database with no company row counts as a first run; saving C1 below turns this
            // false, so the check looks at company data and not only at whether the file exists.
            Assert.True(DatabaseConnection.IsSoftwareRunningFirstTime());

            // NoTransactions fills the constructor's transactions dependency; saving a company
            // works with it answering every call with an empty result.
            Assert.True(new ManageCompanyInformation(NoTransactions()).NewCompany(new CompanyInformationEntity { Id = "C1", Name = "Ravi Stores" }));

            Assert.False(DatabaseConnection.IsSoftwareRunningFirstTime());
        }

        [Fact]
        public void Categories_are_added_once_per_name_paged_searched_edited_and_removed()
        {
            var categories = new ManageProductsCategories();
            Assert.True(categories.NewProductCategory(new ProductCategoryEntity { Id = "K1", Category = "Tools" }));
            Assert.True(categories.NewProductCategory(new ProductCategoryEntity { Id = "K2", Category = "Toys" }));
            Assert.True(categories.NewProductCategory(new ProductCategoryEntity { Id = "K3", Category = "Paint" }));
            // tools differs from Tools only in case, so the name check ignores case and a
            // duplicate comes back as false instead of an exception.
            Assert.False(categories.NewProductCategory(new ProductCategoryEntity { Id = "K4", Category = "tools" }));

            // Search text TO matches Tools and Toys by containment, ignoring case, but not Paint.
            var search = new SortData("Category", ListSortDirection.Descending, "TO");
            // Descending order gives Toys, Tools; the first argument skips that many rows (here
            // one), not whole pages of five, so only Tools remains.
            Assert.Equal(new[] { "Tools" }, categories.ListProductCategories(1, 5, search).Select(x => x.Category));
            // The count applies the search filter but no paging, so both matches are counted.
            Assert.Equal(2, categories.GetTotalProductsCategoryCount(search));

            var tools = categories.GetCategoryById("K1");
            tools.Category = "Hand tools";
            Assert.True(categories.ModifyProductCategory(tools));
            // Lookup by name ignores case and sees the rename saved just above.
            Assert.Equal("K1", categories.GetCategoryByName("hand TOOLS").Id);
            Assert.True(categories.DeleteProductCategory(tools));
            Assert.Null(categories.GetCategoryById("K1"));
            // With K1 gone, an empty search matches every remaining category; offset 0 in
            // ascending order gives Paint, Toys.
            Assert.Equal(new[] { "Paint", "Toys" }, categories.ListProductCategories(0, 5, new SortData("Category", ListSortDirection.Ascending, "")).Select(x => x.Category));
        }

        [Fact]
        public void Sub_categories_are_unique_per_category_counted_paged_edited_and_removed()
        {
            var subCategories = new ManageProductsSubCategories();
            Assert.True(subCategories.NewProductSubCategory(new ProductSubCategoryEntity { Id = "S1", Name = "Hammers", CategoryId = "K1" }));
            Assert.True(subCategories.NewProductSubCategory(new ProductSubCategoryEntity { Id = "S2", Name = "Saws", CategoryId = "K1" }));
            // Names are unique only within a category: S3 reuses Hammers under K2, while S4
            // repeats it in K1 with different case and is refused.
            Assert.True(subCategories.NewProductSubCategory(new ProductSubCategoryEntity { Id = "S3", Name = "Hammers", CategoryId = "K2" }));
            Assert.False(subCategories.NewProductSubCategory(new ProductSubCategoryEntity { Id = "S4", Name = "hammers", CategoryId = "K1" }));

            // Setting CategoryId on the sort data narrows the listing to category K1.
            var byName = new SortData("Name", ListSortDirection.Ascending, "") { CategoryId = "K1" };
            Assert.Equal(new[] { "Hammers", "Saws" }, subCategories.ListProductSubCategories(0, 10, byName).Select(x => x.Name));
            // Here the category argument decides: K2 yields S3, even though byName carries K1.
            Assert.Equal(new[] { "S3" }, subCategories.ListProductCategoriesByCategoryId("K2", 0, 10, byName).Select(x => x.Id));
            // No CategoryId is set, so the count spans categories: Hammers under K1 and under K2
            // makes 2.
            Assert.Equal(2, subCategories.GetTotalProductsCategoryCount(new SortData("Name", ListSortDirection.Ascending, "HAM")));
            // The provider writes rows directly with a chosen CompanyId: an empty one for S5 and
            // another company, C2, for S6.
            Assert.True(ProductSubCategoryProvider.Add(new ProductSubCategoryEntity { Id = "S5", Name = "Files", CategoryId = "K1", CompanyId = "" }));
            Assert.True(ProductSubCategoryProvider.Add(new ProductSubCategoryEntity { Id = "S6", Name = "Hammer drills", CategoryId = "K1", CompanyId = "C2" }));
            // For selected company C1, S5 with an empty CompanyId is listed as shared, and S6
            // belonging to C2 is left out.
            Assert.Equal(new[] { "Files", "Hammers", "Saws" }, subCategories.ListProductSubCategories(0, 10, byName).Select(x => x.Name));
            // The search-only overload spans categories; S6 matches HAM but belongs to C2, so it
            // is excluded. Order() sorts because the listing order is not under test.
            Assert.Equal(new[] { "S1", "S3" }, subCategories.ListProductSubCategories("HAM").Select(x => x.Id).Order());
            var files = subCategories.GetProductSubCategoryById("S5");
            files.Name = "Files and rasps";
            Assert.True(subCategories.ModifyProductSubCategory(files));
            // Editing a shared row keeps its CompanyId empty instead of stamping it with the
            // selected company.
            Assert.Equal("", ProductSubCategoryProvider.List(p => p.Id == "S5").Single().CompanyId);

            var saws = subCategories.GetProductSubCategoryById("S2");
            saws.Name = "Saws and blades";
            Assert.True(subCategories.ModifyProductSubCategory(saws));
            // Lookup by name needs the category id and matches the name ignoring case.
            Assert.Equal("Saws and blades", subCategories.GetProductSubCategoryByName("K1", "saws AND blades").Name);
            Assert.True(subCategories.DeleteProductSubCategory(saws));
            Assert.Null(subCategories.GetProductSubCategoryById("S2"));
        }

        [Fact]
        public void Barcodes_are_listed_by_their_date_column_edited_and_all_removed()
        {
            // B1's CreatedTime is one day later than B2's, which fixes the order the listings
            // below expect.
            Assert.True(ManageBarcodes.NewBarcode(new BarcodeEntity { Id = "B1", Name = "Pen label", ProductId = "P1", PageWidth = "210", CreatedTime = new DateTime(2025, 5, 2) }));
            Assert.True(ManageBarcodes.NewBarcode(new BarcodeEntity { Id = "B2", Name = "Pencil label", ProductId = "P2", PageWidth = "210", CreatedTime = new DateTime(2025, 5, 1) }));

            // Newest first, as the barcode screen asks.
            Assert.Equal(new[] { "B1", "B2" }, ManageBarcodes.ListBarcodes("PEN", 0, 10, new SortData("CreatedTime", ListSortDirection.Descending)).Select(x => x.Id));
            // Ascending order is B2, B1; skipping one row leaves B1. Lowercase pen still matches
            // both labels.
            Assert.Equal(new[] { "B1" }, ManageBarcodes.ListBarcodes("pen", 1, 10, new SortData("CreatedTime", ListSortDirection.Ascending)).Select(x => x.Id));
            // The count takes no search text and counts every barcode the selected company can
            // see.
            Assert.Equal(2, ManageBarcodes.ListBarcodesCount());

            // GetCustomer and GetParty both look up a barcode by id and return a sequence, hence
            // Single.
            var pen = ManageBarcodes.GetCustomer("B1").Single();
            pen.PageWidth = "100";
            Assert.True(ManageBarcodes.ModifyBarcode(pen));
            Assert.Equal("100", ManageBarcodes.GetParty("B1").Single().PageWidth);

            // One call clears every barcode; the argument-less listing then comes back empty.
            Assert.True(ManageBarcodes.DeleteAllBarcode());
            Assert.Empty(ManageBarcodes.ListBarcodes());
        }

        [Fact]
        public void Alternate_units_are_unique_per_parent_unit_counted_paged_edited_and_removed()
        {
            Assert.True(ManageAlternateUnit.NewAlternateUnit(new AlternateUnitEntity { Id = "A1", Name = "Dozen", ParentUnitId = "3" }));
            Assert.True(ManageAlternateUnit.NewAlternateUnit(new AlternateUnitEntity { Id = "A2", Name = "Box", ParentUnitId = "3" }));
            Assert.True(ManageAlternateUnit.NewAlternateUnit(new AlternateUnitEntity { Id = "A3", Name = "Dozen", ParentUnitId = "5" }));
            // Alternate-unit names are unique per ParentUnitId and compared ignoring case, so A3
            // under 5 is accepted and A4 under 3 is refused.
            Assert.False(ManageAlternateUnit.NewAlternateUnit(new AlternateUnitEntity { Id = "A4", Name = "dozen", ParentUnitId = "3" }));

            var byName = new SortData("Name", ListSortDirection.Ascending, "");
            // The last argument limits the listing to parent unit 3, sorted by name ascending.
            Assert.Equal(new[] { "Box", "Dozen" }, ManageAlternateUnit.ListAlternateUnit(0, 10, byName, "3").Select(x => x.Name));
            // The count has no parent filter: doz matches Dozen under 3 and under 5, giving 2.
            Assert.Equal(2, ManageAlternateUnit.GetTotalAlternateUnitCount(new SortData("Name", ListSortDirection.Ascending, "doz")));
            // The parent unit id comes first, and the name matches ignoring case.
            Assert.Equal("A3", ManageAlternateUnit.GetAlternateUnitByName("5", "DOZEN").Id);

            var box = ManageAlternateUnit.GetAlternateUnitById("A2");
            box.Name = "Carton";
            Assert.True(ManageAlternateUnit.ModifyAlternateUnit(box));
            Assert.True(ManageAlternateUnit.DeleteAlternateUnit(ManageAlternateUnit.GetAlternateUnitById("A1")));
            // After the rename and the delete, parent unit 3 holds only Carton.
            Assert.Equal(new[] { "Carton" }, ManageAlternateUnit.ListAlternateUnit(0, 10, byName, "3").Select(x => x.Name));
        }

        [Fact]
        public void The_selected_company_fills_the_shared_store_details()
        {
            var companies = new ManageCompanyInformation(NoTransactions());
            // C1 carries the full set of store details that are checked below; C2 only has a name,
            // an address and an email.
            Assert.True(companies.NewCompany(new CompanyInformationEntity { Id = "C1", Name = "Ravi Stores", Address = "12 Main Road", City = "Dehradun", StateCode = "05", GSTNumber = "05AAAAA0000A1Z5", EmailAddress = "ravi@localhost", ReturnFrequency = 1, CompanyType = CommonInfo.StoreTypes.Other_Store }));
            Assert.True(companies.NewCompany(new CompanyInformationEntity { Id = "C2", Name = "Anu Traders", Address = "4 Hill Road", EmailAddress = "anu@localhost" }));

            // Copies the chosen company's details into CommonInfo's static properties and records
            // it as the selected company.
            companies.SetCommonInfoValues("C1");

            Assert.True(companies.IsCompanyExist);
            Assert.Equal("Ravi Stores", CommonInfo.StoreName);
            Assert.Equal("12 Main Road", CommonInfo.StoreAddress);
            Assert.Equal("05AAAAA0000A1Z5", CommonInfo.GstNumber);
            Assert.Equal("05", CommonInfo.StoreStateCode);
            // The integer ReturnFrequency of 1 reaches CommonInfo as the string "1".
            Assert.Equal("1", CommonInfo.GSTReturnFrequency);
            Assert.Equal("C1", CommonInfo.SelectedCompanyId);
            // The search also looks at address text: HILL matches only C2's address.
            Assert.Equal(new[] { "C2" }, companies.ListCompanies(0, "HILL").Select(x => x.Id));

            companies.SetCommonInfoValues("C9");
            // An unknown id leaves IsCompanyExist false; whether CommonInfo keeps C1's values is
            // not asserted.
            Assert.False(companies.IsCompanyExist);
        }

        [Fact]
        public void Transaction_settings_are_saved_per_company_and_type_and_read_back()
        {
            // The get, add, update and delete paths used here work with the first dependency left
            // null.
            var settings = new ManageTransactionSetting(null, new FileConfig());
            // A missing company-and-type pair gives null, not an empty settings object.
            Assert.Null(settings.GetTransactionSetting("C1", TransactionType.Sale));
            Assert.True(settings.AddTransactionSetting(new TransactionSettingPost { CompanyId = "C1", TransactionType = TransactionType.Sale, InvoicePrefix = "A", InvoiceCounterStart = 1, InvoiceNumberPadding = 4, Template = "sample1" }));
            // A Purchase setting for the same company is a separate row, since rows are keyed by
            // company and type together.
            Assert.True(settings.AddTransactionSetting(new TransactionSettingPost { CompanyId = "C1", TransactionType = TransactionType.Purchase, InvoicePrefix = "P" }));

            var sale = settings.GetTransactionSetting("C1", TransactionType.Sale);
            Assert.Equal(("A", 4, "sample1"), (sale.InvoicePrefix, sale.InvoiceNumberPadding, sale.Template));
            // Map turns the read-back Sale setting into the update type; only the prefix changes
            // before saving.
            var update = new CommonFuncDI().Map<TransactionSettingUpdate>(sale);
            update.InvoicePrefix = "INV";
            Assert.True(settings.UpdateTransactionSetting(update));
            Assert.Equal("INV", settings.GetTransactionSetting("C1", TransactionType.Sale).InvoicePrefix);
            // Updating the Sale row leaves the Purchase row of the same company untouched.
            Assert.Equal("P", settings.GetTransactionSetting("C1", TransactionType.Purchase).InvoicePrefix);
            Assert.Null(settings.GetTransactionSetting("C2", TransactionType.Sale));

            // Delete takes the row id as a string.
            Assert.True(settings.DeleteTransactionSetting(sale.Id.ToString()));
            Assert.Null(settings.GetTransactionSetting("C1", TransactionType.Sale));
        }

        [Fact]
        public async Task A_party_keeps_the_images_added_to_it_until_they_are_deleted()
        {
            // The party row is written straight through the context so that the images have owner
            // P1 in company C1.
            using (var context = SuperInventoryContext.Create())
            {
                context.Add(new PartnerEntity { Id = "P1", Name = "Ravi", CompanyId = "C1" });
                context.SaveChanges();
            }
            string photo = Path.Combine(_folder, "Images", "photo.png");
            Directory.CreateDirectory(Path.GetDirectoryName(photo));
            // The file's bytes only matter for the comparison after reading back.
            File.WriteAllBytes(photo, new byte[] { 137, 80, 78, 71 });

            // Reads the file from disk, takes the file name from the path, and returns the stored
            // record, whose Id picks it out later.
            var added = await ManagePartyDocument.AddImageAsync(photo, "P1");
            // This overload takes the bytes and the file name directly, plus both the party id and
            // the company id.
            await ManagePartyDocument.AddImageFromBytesAsync(new byte[] { 1, 2, 3 }, "scan.jpg", "P1", "C1");

            var images = await ManagePartyDocument.GetImagesAsync("P1");
            Assert.Equal(new[] { "photo.png", "scan.jpg" }, images.Select(x => x.FileName).OrderBy(x => x));
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, images.Single(x => x.Id == added.Id).Data);
            // Images are filtered by party id, so P2, which has none, gives an empty list.
            Assert.Empty(await ManagePartyDocument.GetImagesAsync("P2"));

            // Deleting the record returned by the add removes only that image and leaves scan.jpg.
            await ManagePartyDocument.DeleteImageAsync(added);
            Assert.Equal("scan.jpg", Assert.Single(await ManagePartyDocument.GetImagesAsync("P1")).FileName);
        }

        [Fact]
        public void A_company_balance_sheet_is_saved_whole_and_read_back()
        {
            var commonFunc = new CommonFuncDI();
            // The selected company is the one the save stamps on each row; C2 gets its own row
            // first so that replacing C1's set can be shown to leave it alone.
            commonFunc.SetSelectedCompanyId("C2");
            Assert.True(ManageBalanceSheet.AddOrModifyTransaction(new List<BalanceSheetEntity> { Row("Bank loan", 500, BalanceSheetAccountType.Liability) }));
            commonFunc.SetSelectedCompanyId("C1");
            Assert.True(ManageBalanceSheet.AddOrModifyTransaction(new List<BalanceSheetEntity> { Row("Cash", 100, BalanceSheetAccountType.Asset), Row("Stock", 250, BalanceSheetAccountType.Asset) }));

            var stored = ManageBalanceSheet.ListBody(x => x.CompanyId == "C1");
            Assert.Equal(new[] { ("Cash", 100m), ("Stock", 250m) }, stored.OrderBy(x => x.AccountName).Select(x => (x.AccountName, x.Amount.Value)));

            // The screen sends its whole set again: Cash edited, Stock deleted.
            var cash = stored.Single(x => x.AccountName == "Cash");
            cash.Amount = 150;
            // Saving a list replaces the selected company's whole set: Stock, which is absent from
            // the list, is removed, and Cash is updated to 150.
            Assert.True(ManageBalanceSheet.AddOrModifyTransaction(new List<BalanceSheetEntity> { cash }));

            Assert.Equal(150m, Assert.Single(ManageBalanceSheet.ListBody(x => x.CompanyId == "C1")).Amount);
            // C2's row survives, because the replacement covers only the selected company, C1.
            Assert.Equal("Bank loan", Assert.Single(ManageBalanceSheet.ListBody(x => x.CompanyId == "C2")).AccountName);
        }

        [Fact]
        public void With_separate_customers_a_company_sees_its_own_and_shared_rows_without_it_every_row()
        {
            var commonFunc = new CommonFuncDI();
            // B1 is saved while C1 is selected; B2 and B3 are saved after switching to C2.
            Assert.True(ManageBarcodes.NewBarcode(new BarcodeEntity { Id = "B1", Name = "Pen label" }));
            commonFunc.SetSelectedCompanyId("C2");
            Assert.True(ManageBarcodes.NewBarcode(new BarcodeEntity { Id = "B2", Name = "Ink label" }));
            var shared = new BarcodeEntity { Id = "B3", Name = "Shelf label" };
            Assert.True(ManageBarcodes.NewBarcode(shared));
            // Clearing CompanyId and saving turns B3 into a row every company shares.
            shared.CompanyId = "";
            Assert.True(ManageBarcodes.ModifyBarcode(shared));
            commonFunc.SetSelectedCompanyId("C1");

            // With separate customers per company, C1 sees its own B1 and the shared B3, but not
            // C2's B2.
            Assert.Equal(new[] { "B1", "B3" }, ManageBarcodes.ListBarcodes("label").Select(x => x.Id).OrderBy(x => x));
            Assert.Equal(2, ManageBarcodes.ListBarcodesCount());
            // Lookup by id is filtered by company too, so B2 is not found for C1.
            Assert.Empty(ManageBarcodes.GetParty("B2"));

            // Rewriting the settings file with IsEveryCompanyHasSeparateCustomers set to false
            // turns off the company filter; the calls below see it with no reload step.
            File.WriteAllText(Path.Combine(_folder, "common_setting.xml"), "<Document><Application><PrimaryCompanyId value=\"C1\" /><IsEveryCompanyHasSeparateCustomers value=\"false\" /></Application></Document>");

            // All three barcodes are now listed and counted, and B2 can be found by id.
            Assert.Equal(3, ManageBarcodes.ListBarcodes("label").Count);
            Assert.Equal(3, ManageBarcodes.ListBarcodesCount());
            Assert.Single(ManageBarcodes.GetParty("B2"));
        }

        /// <summary>
        /// Builds a balance-sheet row with a fixed sub-category and date; callers choose the
        /// account name, amount and type.
        /// </summary>
        private static BalanceSheetEntity Row(string accountName, decimal amount, BalanceSheetAccountType accountType)
        {
            return new BalanceSheetEntity { AccountName = accountName, Amount = amount, AccountType = accountType, SubCategory = "Current", DateTime = new DateTime(2025, 3, 31) };
        }

        /// <summary>
        /// The transactions the company screen hands in; a new database holds none.
        /// </summary>
        private static IManageTransactions NoTransactions() => DispatchProxy.Create<IManageTransactions, NoTransactionsProxy>();

        /// <summary>
        /// DispatchProxy.Create needs a public, non-sealed proxy type with a parameterless
        /// constructor. Each interface call then builds a new instance of the method's return type
        /// with its parameterless constructor, so a call that returns a list yields an empty list.
        /// </summary>
        public class NoTransactionsProxy : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => Activator.CreateInstance(targetMethod.ReturnType);
        }
    }
}
