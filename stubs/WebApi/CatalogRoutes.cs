// Stand-in for the web API server's catalogue routes (ConfigReadProductCategory, ConfigReadProductSubCategory,
// ConfigReadProductCode, ConfigReadBatchNumber, ConfigReadSaleSetting keys): product categories, sub-categories,
// product codes, batch numbers and transaction settings, through the local manager of each.
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using PagingControlProject;
using UnitOfWorkDemo.Core.Models.SaleSetting;

namespace WebApi
{
    public static class CatalogRoutes
    {
        public static void Map(Routes routes)
        {
            var fileConfig = new FileConfig();
            IManageTransactions transactions = new ManageTransactions(fileConfig);
            IManageProductCategory c = new ManageProductsCategories();
            IManageProductsSubCategories sub = new ManageProductsSubCategories();
            IManageProductCodes codes = new ManageProductCodes(fileConfig, transactions);
            IManageBatchNumbers batches = new ManageBatchNumbers(fileConfig, transactions);
            IManageTransactionSetting settings = new ManageTransactionSetting(null, fileConfig);
            string Id(Req r) => (string)r.Context.Request.RouteValues["id"];
            SortData Search(Req r) => new SortData { SearchText = r.Q("searchText") };

            void C(string name, Func<Req, object> handler) => routes.Add("/ProductCategory/" + name, handler);
            C("AddProductCategory", r => c.NewProductCategory(r.J<ProductCategoryEntity>()));
            C("ModifyProductCategory", r => c.ModifyProductCategory(r.J<ProductCategoryEntity>()));
            C("RemoveProductCategory/{id}", r => c.DeleteProductCategory(c.GetCategoryById(Id(r))));
            C("RemoveProductCategory", r => c.DeleteProductCategory(c.GetCategoryById(r.Q("productCategoryId"))));
            C("ProductCategoryById/{id}", r => c.GetCategoryById(Id(r)));
            C("ProductCategoryByName/{id}", r => c.GetCategoryByName(Id(r)));
            C("ProductCategoryByComId", r => c.ListProductCategories());
            C("ListProductCategories", r => c.ListProductCategories(r.I("startingIndex"), r.I("numberOfRecords"), TransactionRoutes.Sort(r)));
            C("ProductCategoriesByRange", r => c.ListProductCategories(r.I("startingIndex"), r.I("numberOfRecords"), TransactionRoutes.Sort(r)));
            C("GetTotalProductsCategoryCount", r => c.GetTotalProductsCategoryCount(Search(r)));

            void S(string name, Func<Req, object> handler) => routes.Add("/ProductSubCategory/" + name, handler);
            S("AddProductSubCategory", r => sub.NewProductSubCategory(r.J<ProductSubCategoryEntity>()));
            S("ModifyProductSubCategory", r => sub.ModifyProductSubCategory(r.J<ProductSubCategoryEntity>()));
            S("RemoveProductSubCategory/{id}", r => sub.DeleteProductSubCategory(sub.GetProductSubCategoryById(Id(r))));
            S("ProductSubCategoryById/{id}", r => sub.GetProductSubCategoryById(Id(r)));
            S("ProductSubCategoryByName/{id}", r => r.Q("categoryId") == null ? sub.GetProductSubCategoryByName(Id(r)) : sub.GetProductSubCategoryByName(r.Q("categoryId"), Id(r)));
            S("ListProductSubCategories", r => r.Q("startingIndex") == null ? sub.ListProductSubCategories()
                : sub.ListProductSubCategories(r.I("startingIndex"), r.I("numberOfRecords"), TransactionRoutes.Sort(r), string.IsNullOrEmpty(r.Q("categoryId")) ? null : r.Q("categoryId")));
            S("GetTotalProductSubsCategoryCount", r => sub.GetTotalProductsCategoryCount(Search(r)));

            void P(string name, Func<Req, object> handler) => routes.Add("/ProductCode/" + name, handler);
            P("GetProductCodeByProductId", r => codes.GetProductCodeByProductId(r.Q("productId")));
            P("GetProductCodeByProductIdRange", r => codes.GetProductCodeByProductId(r.Q("productId"), r.I("startIndex"), r.I("numberOfRecords"), TransactionRoutes.Sort(r)));
            P("GetSoldProductCodeByProductId", r => codes.GetSoldProductCodeByProductId(r.Q("productId")));
            P("GetUnsoldProductCodeByProductId", r => codes.GetUnsoldProductCodeByProductId(r.Q("productId")));
            P("ListProductCodes", r => codes.ListProductCodes(r.Q("searchText")));

            routes.Add("/BatchNumber/GetBatchNumberByProductId", r => batches.GetBatchNumberByProductId(r.Q("productId")));
            routes.Add("/BatchNumber/GetBatchNumberEntityByBatchNumber", r => batches.GetBatchNumberEntityByBatchNumber(r.Q("batchNumber"), r.Q("productId")));

            void T(string name, Func<Req, object> handler) => routes.Add("/TransactionSetting/" + name, handler);
            T("AddTransactionSetting", r => settings.AddTransactionSetting(r.J<TransactionSettingPost>()));
            T("UpdateTransactionSetting", r => settings.UpdateTransactionSetting(r.J<TransactionSettingUpdate>()));
            T("GetTransactionSetting", r => settings.GetTransactionSetting(r.Q("companyId"), r.E<TransactionType>("transactionType"), bool.TryParse(r.Q("isPaymentIn"), out bool isIn) ? isIn : null));
            T("DeleteTransactionSetting", r => settings.DeleteTransactionSetting(r.Q("id")));
        }
    }
}
