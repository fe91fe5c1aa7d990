// Stand-in for the web API server's Party and Product routes (ConfigReadParty, ConfigReadProduct keys, and
// Transaction/ListProductsWithOutQuantity): parties through the local ManagePartners, products with their
// categories, codes and batch numbers through the local ManageProducts.
using System.Text.Json;
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using EntityLayer;
using EntityLayer.TableEntity;
using UnitOfWorkDemo.Core.Models.Product;

namespace WebApi
{
    public static class PartyProductRoutes
    {
        /// <summary>
        /// A party as the API classes post it, alone or with its documents.
        /// </summary>
        public class PartyIn
        {
            public PartnerEntity Partner { get; set; }
            public List<ImageModel> Images { get; set; }
        }

        /// <summary>
        /// A product as the API classes post it, with its category, sub-category, codes and batch numbers.
        /// </summary>
        public class ProductIn
        {
            public ProductListEntity ProductNewDTO { get; set; }
            public ProductUpdateDTO ProductUpdateDTO { get; set; }
            public ProductCategoryEntity ProductCategoryNewDTO { get; set; }
            public ProductCategoryEntity ProductCategoryUpdateDTO { get; set; }
            public ProductSubCategoryEntity ProductSubCategoryNewDTO { get; set; }
            public ProductSubCategoryEntity ProductSubCategoryUpdateDTO { get; set; }
            public List<ProductCodeEntity> ProductCodeNewDTO { get; set; }
            public List<ProductCodeEntity> ProductCodeUpdateDTO { get; set; }
            public List<BatchNumberEntity> BatchNumbers { get; set; }
            public List<BatchNumberEntity> ProductBatchUpdateDTO { get; set; }
        }

        public static void Map(Routes routes)
        {
            IManagePartners p = new ManagePartners();
            void R(string name, Func<Req, object> handler) => routes.Add("/Party/" + name, handler);
            string Segment(Req r) => (string)r.Context.Request.RouteValues["companyId"];
            R("AddParty", r => Done(p.NewPartner(r.J<PartnerEntity>())));
            R("AddPartnerWithDocuments", r => Done(p.NewPartner(r.J<PartyIn>().Partner, r.J<PartyIn>().Images)));
            R("ModifyParty", r => p.ModifyPartner(r.J<PartnerEntity>()));
            R("ModifyPartnerWithDocuments", r => Done(p.ModifyPartner(r.J<PartyIn>().Partner, r.J<PartyIn>().Images)));
            R("RemoveParty", r => Done(p.DeletePartner(p.GetParty(r.Q("id")).FirstOrDefault())));
            R("PartyById", r => p.GetParty(r.Q("id")).FirstOrDefault());
            R("PartyByName", r => p.GetPartyByName(r.Q("name")).FirstOrDefault());
            R("PartiesIQueryable", r => new[] { p.IsDuplicateGSTNumber(r.Q("gstNumber"), r.Q("id")) }.Where(x => x != null).ToList());
            R("IsCustomerAlreadyExistByName", r => p.IsCustomerAlreadyExistByName(r.Q("partnerId"), r.Q("name")));
            R("IsDealerAlreadyExistByName", r => p.IsDealerAlreadyExistByName(r.Q("partnerId"), r.Q("name")));
            R("IsPartyAlreadyExistByName", r => p.IsPartyAlreadyExistByName(r.Q("name")));
            R("PartiesCustomer/{companyId}", r => p.ListCustomers());
            R("PartiesSupplier/{companyId}", r => p.ListDealers());
            R("PartiesCount/{companyId}", r => p.ListPartnersCount());
            R("PartiesSearchText", r => p.ListPartners(r.Q("searchText")));
            R("ListParties", r => p.ListPartners(""));
            R("PartiesByRange", r => p.ListPartners(TransactionRoutes.Sort(r).SearchText, r.I("startingIndex"), r.I("numberOfRecords"), TransactionRoutes.Sort(r)).Result);
            R("ListPartnersWithSelDateOfBirth", r => p.ListPartnersWithSelDateOfBirth(r.D("dateTime")));
            R("ListPartnersWithSelAnniversary", r => p.ListPartnersWithSelAnniversary(r.D("dateTime")));

            IManageProducts m = new ManageProducts();
            void P(string name, Func<Req, object> handler) => routes.Add("/Product/" + name, handler);
            P("AddProduct", r => Done(m.NewProduct(r.J<ProductListEntity>())));
            P("AddProductWithCategory", r => Done(m.NewProduct(r.J<ProductIn>().ProductNewDTO, r.J<ProductIn>().ProductCategoryNewDTO, r.J<ProductIn>().ProductSubCategoryNewDTO)));
            P("AddProductWithCodesNBatch", r => { var x = r.J<ProductIn>(); return Done(m.NewProduct(x.ProductNewDTO, x.ProductCodeNewDTO, x.BatchNumbers, x.ProductCategoryNewDTO, x.ProductSubCategoryNewDTO)); });
            P("ModifyProduct", r => Done(m.ModifyProduct(Stored(m, r.J<ProductUpdateDTO>()))));
            P("ModifyProductWithCategory", r => Done(m.ModifyProduct(Stored(m, r.J<ProductIn>().ProductUpdateDTO), r.J<ProductIn>().ProductCategoryUpdateDTO, r.J<ProductIn>().ProductSubCategoryUpdateDTO)));
            P("ModifyProductWithCodesNBatch", r => { var x = r.J<ProductIn>(); return Done(m.ModifyProduct(Stored(m, x.ProductUpdateDTO), x.ProductCodeUpdateDTO, x.ProductBatchUpdateDTO, x.ProductCategoryUpdateDTO, x.ProductSubCategoryUpdateDTO)); });
            P("RemoveProduct", r => Done(m.DeleteProduct(m.GetProductById(r.Q("productId")).FirstOrDefault())));
            P("ProductById", r => m.GetProductById(r.Q("productId")).FirstOrDefault());
            P("ProductByName", r => m.GetProductByName(r.Q("name"), r.I("startingIndex"), r.I("numberOfRecords"), TransactionRoutes.Sort(r)));
            P("ProductsByRange", r => m.ListProducts(r.I("startingIndex"), r.I("numberOfRecords"), TransactionRoutes.Sort(r)));
            P("ProductsIQueryable", r => m.GetProductByBatchNumber(r.Q("para1"), r.Q("batchNumber")).Union(m.GetProductByNameNBatchNumber(r.Q("para1"), r.Q("batchNumber"))).ToList());
            P("ProductsIQueryableWithSearchText", r => m.ListProducts(r.Q("searchText")));
            P("ProductsIQueryableWithBatchNumber", r => m.GetProductByBatchNumber(r.Q("batchNumber")));
            P("ProductsIQueryableExcludingOne", r => OtherProducts(m, r.Q("productId"), r.Q("para2")));
            P("IsProductAlreadyExistByName", r => string.IsNullOrEmpty(r.Q("categoryId")) && string.IsNullOrEmpty(r.Q("subCategoryId"))
                ? m.IsProductAlreadyExistByName(r.Q("productId"), r.Q("name"))
                : m.IsProductAlreadyExistByNameOnly(r.Q("productId"), r.Q("name"), r.Q("categoryId"), r.Q("subCategoryId")));
            P("ListProductsByCategoryId", r => m.ListProductsById(r.Q("categoryId")));
            P("GetProductByNameAndSalePrice", r => m.GetProductByNameAndSalePrice(r.Q("name"), r.Q("hsnCode"), Dec(r, "salePrice"), Dec(r, "purchasePrice"), Dec(r, "discount"), Dec(r, "openingStock"), TransactionRoutes.Sort(r), r.Q("code"), null));
            P("IsProductHasSingleBatchNumber", r => m.GeBatchNumberCount(r.Q("name"), null, r.I("startingIndex"), r.I("numberOfRecords"), TransactionRoutes.Sort(r)));
            P("IsMoreThanOneProductExistBySameName", r => m.IsMoreThanOneProductExistBySameName(r.Q("name"), TransactionRoutes.Sort(r)));
            P("ProductsWithCodeAndType", r => CodeOf(m.GetProductByCode(r.Q("productCode"), r.E<TransactionType>("transactionType")), r.Q("productCode")));
            P("ProductsWithCodeAndId", r => CodeOf(m.GetProductByCode(r.Q("productId"), r.Q("productCode")), r.Q("productCode")));
            P("GetProductByAlias", r => m.GetProductByAlias(r.Q("productAlias")));
            routes.Add("/Transaction/ListProductsWithOutQuantity", r => m.ListProductsWithOutQuantity(r.Q("category"), r.Q("subCategory"), r.Q("searchText"), r.I("startIndex"), r.I("numberOfRecords"), TransactionRoutes.Sort(r)));
        }

        /// <summary>
        /// A save the caller reads only by its status.
        /// </summary>
        private static object Done(bool saved) => saved ? true : Results.BadRequest("Not saved.");

        /// <summary>
        /// The stored product with what the client sends: its values where it sends one (a null leaves the stored
        /// value), but its int CategoryId, which cannot name a category here (a category comes with its own DTO).
        /// </summary>
        private static ProductListEntity Stored(IManageProducts m, ProductUpdateDTO sent)
        {
            var product = JsonSerializer.SerializeToNode(m.GetProductById(sent.Id).FirstOrDefault() ?? new ProductListEntity(), Routes.Json).AsObject();
            foreach (var (name, value) in JsonSerializer.SerializeToNode(sent, Routes.Json).AsObject())
                if (value != null && name != "categoryId")
                    product[name] = value.DeepClone();
            return product.Deserialize<ProductListEntity>(Routes.Json);
        }

        private static decimal Dec(Req r, string name) => decimal.TryParse(r.Q(name), out decimal value) ? value : 0;

        /// <summary>
        /// The products other than productId that hold para2 as a batch number or as a code.
        /// </summary>
        private static List<ProductListEntity> OtherProducts(IManageProducts m, string productId, string para2)
        {
            var found = m.IsProductAlreadyExist(productId, para2);
            if (m.IsProductCodeAlreadyExist(para2, productId))
                found.AddRange(TableProvider<ProductCodeEntity>.List(x => x.Code == para2 && x.ProductId != productId).SelectMany(x => m.GetProductById(x.ProductId)));
            return found;
        }

        /// <summary>
        /// The code row of the first product found with that code.
        /// </summary>
        private static ProductCodeEntity CodeOf(List<ProductListEntity> products, string code) =>
            products.SelectMany(product => TableProvider<ProductCodeEntity>.List(x => x.ProductId == product.Id && x.Code == code)).FirstOrDefault();
    }
}
