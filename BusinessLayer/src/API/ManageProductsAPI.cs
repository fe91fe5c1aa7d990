/*
 * Wraps a remote product web API behind the IManageProducts interface. Each method fills a route
 * template from the config readers, puts the IFileConfig base URL in front, and sends the request
 * through one HttpClient owned by the instance, either blocking on .Result or awaiting. Reads
 * deserialize JSON into the entity layer's list and entity types. On a failed status or a null
 * body they usually fall back to an empty list, false or 0, though some let the HTTP exception
 * surface. Writes stamp company, client, audit and Guid fields through the UpdateCommonProperties
 * overloads and map entities to DTOs through _commonFunc. After a successful product create or
 * modify, they clear one cached search path.
 */
using System.Net.Http.Json;
using System.Net.Http.Headers;

using EntityLayer;
using EntityLayer.ListEntity;
using EntityLayer.TableEntity;

using BusinessLayer.Interface;
using UnitOfWorkDemo.Core.Models;
using BusinessLayer.Services;

using System.Net.Http;


using Common;
using CommonLib;
using UnitOfWorkDemo.Core.Models.Common;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Caching.Memory;
using UnitOfWorkDemo.Core.Models.ProductCategory;
using UnitOfWorkDemo.Core.Models.ProductSubCategory;
using UnitOfWorkDemo.Core.Models.Product;
using UnitOfWorkDemo.Core.Models.ProductCode;
using UnitOfWorkDemo.Core.Models.BatchNumber;

namespace BusinessLayer.API
{
    /// <summary>
    /// Keeps no per-call state. The company, client and user are read from CommonInfo or
    /// _commonFunc when each call runs, so one instance follows later changes to the selection.
    /// </summary>
    public class ManageProductsAPI : IManageProducts
    {

        /// <summary>
        /// Created in the constructor and reused for every request this instance makes. No base
        /// address is set on it, so every call builds and passes a full URL.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly ICommonFuncDI _commonFunc;
        /// <summary>
        /// Supplies the product route templates whose {placeholder} tokens the methods replace with
        /// string Replace, such as {productId}, {companyId} and {batchNumber}.
        /// </summary>
        private readonly ConfigReadProduct _config;
        /// <summary>
        /// Read only by ListProductsWithOutQuantity, whose route comes from the transaction route
        /// set rather than the product one.
        /// </summary>
        private readonly ConfigReadTransaction _configTransaction;
        /// <summary>
        /// Supplies the category routes. DeleteProductCategory appends the Id to its route instead
        /// of replacing a placeholder, and ListProductCategories adds a query string.
        /// </summary>
        private readonly ConfigReadProductCategory _configCategory;
        /// <summary>
        /// Its BaseUrlAPI is put in front of every route template this class uses.
        /// </summary>
        private IFileConfig _fileConfig;
        /// <summary>
        /// Builds the product search path that is passed to CacheStorage.ClearCache after a
        /// successful product write.
        /// </summary>
        private IAPIPath _apiPath;
        /// <summary>
        /// Shared cache passed to CacheStorage.ClearCache together with the path from _apiPath.
        /// </summary>
        private IMemoryCache _memoryCache;

        /// <summary>
        /// Only fileConfig, apiPath and memoryCache are stored. The HTTP client, the CommonFuncDI
        /// helper and the three config readers are constructed here, once per instance.
        /// </summary>
        public ManageProductsAPI(IServiceProvider serviceProvider,IFileConfig fileConfig,IAPIPath apiPath,IMemoryCache memoryCache)
        {
            _fileConfig = fileConfig;
            _httpClient = new HttpClient();
            _commonFunc = new CommonFuncDI();
            _config = new ConfigReadProduct();
            _configCategory = new ConfigReadProductCategory();
            _configTransaction = new ConfigReadTransaction();
            _apiPath = apiPath;
            _memoryCache = memoryCache;
        }

        /// <summary>
        /// Null category, subcategory or search text become empty segments, and every value is
        /// URI-escaped. For example, searchText "a b" becomes "a%20b", and escaping leaves the
        /// paging digits unchanged. The converted sort data travels as the POST body.
        /// </summary>
        public List<ProductBatchNumberListEntity> ListProductsWithOutQuantity(string categoryId, string subCategoryId, string searchText, int startIndex, int numberOfRecords, object sortData)
        {
            // The cast throws InvalidCastException when a non-null sortData is of another type.
            SortDataProductAPI sortedData = CommonBusniess.ConvertToSortDataProductAPI((PagingControlProject.SortData)sortData);

            sortedData.IsSeparateProductForEveryCompany = Common.CommonInfo.IsSeparateProductsForEveryCompany;

            var apiPath = (_fileConfig.BaseUrlAPI + _configTransaction.ListProductsWithOutQuantity)
                .Replace("{category}", Uri.EscapeDataString(categoryId ?? string.Empty))
                .Replace("{subCategory}", Uri.EscapeDataString(subCategoryId ?? string.Empty))
                .Replace("{searchText}", Uri.EscapeDataString(searchText ?? ""))
                .Replace("{startIndex}", Uri.EscapeDataString(startIndex.ToString()))
                .Replace("{numberOfRecords}", Uri.EscapeDataString(numberOfRecords.ToString()));

            // .Result blocks the caller until the response arrives. A transport failure surfaces
            // as an AggregateException instead of the empty list returned below for a non-2xx
            // status.
            var response = _httpClient.PostAsJsonAsync(apiPath, sortedData).Result;

            // Check if the response was not successful
            if (!response.IsSuccessStatusCode)
            {
                // Return an empty list
                return new List<ProductBatchNumberListEntity>();
            }

            // Deserialize the response content into a List<ProductBatchNumberListEntity>
            var products = response.Content.ReadFromJsonAsync<List<ProductBatchNumberListEntity>>().Result;

            // Return the deserialized list or an empty list if deserialization fails
            return products ?? new List<ProductBatchNumberListEntity>();
        }
        /// <summary>
        /// Fills {productId} and {companyId} in the RemoveProduct route and sends DELETE. Any
        /// non-2xx status gives false, and no cache is cleared.
        /// </summary>
        public bool DeleteProduct(ProductListEntity product)
        {
            var productId = product.Id.ToString();
            // The company segment comes from the static CommonInfo.SelectedCompanyId here, not
            // from _commonFunc as most reads do.
            var companyId = CommonInfo.SelectedCompanyId.ToString();

            string url = (_fileConfig.BaseUrlAPI + _config.RemoveProduct)
                         .Replace("{productId}", productId)
                         .Replace("{companyId}", companyId);

            var response = _httpClient.DeleteAsync(url).Result;

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The Id is concatenated after the RemoveProductCategory route with no separator added, so
        /// any slash before the Id must already end that route.
        /// </summary>
        public bool DeleteProductCategory(ProductCategoryEntity category)
        {

            // Validate the category entity and its ID
            if (category?.Id == null)
            {
                // Also thrown for a null category, because category?.Id is then null. An
                // empty-string Id passes this check and is appended as nothing.
                throw new ArgumentException("Product Category ID cannot be null.");
            }
            // Construct the API path with the product category ID
            string apiPath = _fileConfig.BaseUrlAPI + _configCategory.RemoveProductCategory + category.Id;

            // Make the DELETE request to the API
            var response = _httpClient.DeleteAsync(apiPath).Result;

            // Check if the response indicates success
            return response.IsSuccessStatusCode;
        }


        /// <summary>
        /// productAlias is inserted without escaping. GetFromJsonAsync throws HttpRequestException
        /// on a non-2xx status, wrapped by .Result. A JSON null body yields a new, empty
        /// ProductListEntity rather than null.
        /// </summary>
        public ProductListEntity GetProductByAlias(string productAlias)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.GetProductByAlias).Replace("{productAlias}", productAlias).Replace("{companyId}", compId);

            return _httpClient.GetFromJsonAsync<ProductListEntity>(apiPath).Result ?? new ProductListEntity();
        }

        /// <summary>
        /// Shares the ProductsIQueryable route with GetProductByNameNBatchNumber. Here {para1}
        /// receives the product id unescaped, whereas that method passes an escaped product name.
        /// </summary>
        public List<ProductListEntity> GetProductByBatchNumber(string productId, string batchNumber)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.ProductsIQueryable)
                                                .Replace("{para1}", productId)
                                                .Replace("{batchNumber}", batchNumber)
                                                .Replace("{companyId}", compId);


            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result ?? new List<ProductListEntity>();
        }

        /// <summary>
        /// Same request shape as the two-argument overload, but on the
        /// ProductsIQueryableWithBatchNumber route, which has no {para1} slot.
        /// </summary>
        public List<ProductListEntity> GetProductByBatchNumber(string batchNumber)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.ProductsIQueryableWithBatchNumber)
                                                .Replace("{batchNumber}", batchNumber)
                                                .Replace("{companyId}", compId);

            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result ?? new List<ProductListEntity>();
        }

        /// <summary>
        /// Makes two round trips. The code lookup returns a ProductCodeEntity, and its ProductId is
        /// then resolved by GetProductById, so the result holds zero or one product.
        /// </summary>
        public List<ProductListEntity> GetProductByCode(string productCode, TransactionType transactionType)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.ProductsWithCodeAndType)
                                            .Replace("{productCode}", productCode)
                                            .Replace("{transactionType}", transactionType.ToString())
                                            .Replace("{companyId}", compId);

            var response = _httpClient.GetAsync(apiPath).Result;
            response.EnsureSuccessStatusCode(); // Ensure that the response is successful

            // A null body, or a code row without ProductId, ends in an empty list. A non-2xx
            // status never reaches this line, because EnsureSuccessStatusCode has already thrown.
            var product = response.Content.ReadFromJsonAsync<ProductCodeEntity>().Result;

            // Step 2: If the response is not null, fetch the product by ID using that response
            if (product != null && product.ProductId != null)
            {
                return GetProductById(product.ProductId);
            }

            // If the response is null, return an empty list or handle accordingly
            return new List<ProductListEntity>();
        }

        /// <summary>
        /// This lookup fails by exception on a non-2xx status, because GetFromJsonAsync throws.
        /// Only a null body is checked before the found code's ProductId goes to GetProductById.
        /// </summary>
        public List<ProductListEntity> GetProductByCode(string productId, string productCode)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.ProductsWithCodeAndId)
                                            .Replace("{productId}", productId)
                                            .Replace("{productCode}", productCode)
                                            .Replace("{companyId}", compId);


            var productCodeNew = _httpClient.GetFromJsonAsync<ProductCodeEntity>(apiPath).Result;

            if (productCodeNew != null)
            {
                return GetProductById(productCodeNew.ProductId);
            }

            return new List<ProductListEntity>();

        }

        /// <summary>
        /// Returns a list of zero or one product so callers can treat it like the search methods.
        /// CommonInfo supplies company, client and the separate-products flag. GetValueOrDefault
        /// turns a null ClientId into the default Guid's text, and the flag is written as "True" or
        /// "False".
        /// </summary>
        public List<ProductListEntity> GetProductById(string productId)
        {

            string apiPath = (_fileConfig.BaseUrlAPI + _config.ProductById)
                .Replace("{productId}", productId)
                .Replace("{companyId}", CommonInfo.SelectedCompanyId)
                .Replace("{clientId}", CommonInfo.ClientId.GetValueOrDefault().ToString())
                .Replace("{IsSeparateProductsForEveryCompany}", CommonInfo.IsSeparateProductsForEveryCompany.ToString());

            // Logs the full URL at info level before the request, which helps trace which company
            // and client were used.
            log.Info("API Path To get Product : " + apiPath);

            ProductListEntity? productNew = null;

            // A failed status does not throw. It logs an error, then also reaches the info message
            // below because productNew stays null, and an empty list is returned.
            var response = _httpClient.GetAsync(apiPath).Result;

            if (response.IsSuccessStatusCode)
            {
                // A 2xx response whose body is JSON null still leaves productNew null, so the
                // result is an empty list.
                productNew = response.Content.ReadFromJsonAsync<ProductListEntity>().Result;
            }
            else
            {
                log.Error("No Product found with this path-->" + apiPath);
            }

            // Create the result list
            List<ProductListEntity> productList = new List<ProductListEntity>();

            // Check if productNew is not null before adding it
            if (productNew != null)
            {
                productList.Add(productNew);
            }
            else
            {
                log.Info("Product not found with this url->" + apiPath);
            }

            return productList;
        }

        /// <summary>
        /// Uses the same URL building, logging and zero-or-one result as GetProductById. It awaits
        /// the request and body read instead of blocking on .Result, so exceptions surface
        /// unwrapped rather than inside an AggregateException.
        /// </summary>
        public async Task<List<ProductListEntity>> GetProductByIdAsync(string productId)
        {
            string apiPath = (_fileConfig.BaseUrlAPI + _config.ProductById)
                .Replace("{productId}", productId)
                .Replace("{companyId}", CommonInfo.SelectedCompanyId)
                .Replace("{clientId}", CommonInfo.ClientId.GetValueOrDefault().ToString())
                .Replace("{IsSeparateProductsForEveryCompany}", CommonInfo.IsSeparateProductsForEveryCompany.ToString());

            log.Info("API Path To get Product : " + apiPath);

            ProductListEntity? productNew = null;

            var response = await _httpClient.GetAsync(apiPath);

            if (response.IsSuccessStatusCode)
            {
                productNew = await response.Content.ReadFromJsonAsync<ProductListEntity>();
            }
            else
            {
                log.Error("No Product found with this path-->" + apiPath);
            }

            // Create the result list
            List<ProductListEntity> productList = new List<ProductListEntity>();

            // Check if productNew is not null before adding it
            if (productNew != null)
            {
                productList.Add(productNew);
            }
            else
            {
                log.Info("Product not found with this url->" + apiPath);
            }

            return productList;
        }

        /// <summary>
        /// Always asks for the first 10 rows from index 0, whatever page the caller is on. Text
        /// values are escaped. The four decimals are inserted through decimal.ToString(), which
        /// formats with the current culture.
        /// </summary>
        public List<ProductBatchNumberListEntity> GetProductByNameAndSalePrice(string name, string HSNCode, decimal salePrice, decimal purchasePrice, decimal discount, decimal openingStocek, object sortData, string code, string categoryId)
        {
            int startingIndex = 0;
            int numberOfRecords = 10;

            // Converted with ConvertToSortDataAPI, not the product variant that
            // ListProductsWithOutQuantity and the paged ListProducts use.
            SortDataAPI sortedData = CommonBusniess.ConvertToSortDataAPI((PagingControlProject.SortData)sortData);

            var apiPath = (_fileConfig.BaseUrlAPI + _config.GetProductByNameAndSalePrice)
                .Replace("{name}", Uri.EscapeDataString(name ?? string.Empty))
                .Replace("{hsnCode}", Uri.EscapeDataString(HSNCode ?? string.Empty))
                .Replace("{salePrice}", salePrice.ToString())
                .Replace("{purchasePrice}", purchasePrice.ToString())
                .Replace("{discount}", discount.ToString())
                .Replace("{openingStock}", openingStocek.ToString())
                .Replace("{code}", Uri.EscapeDataString(code ?? string.Empty))
                .Replace("{startingIndex}", startingIndex.ToString())
                .Replace("{numberOfRecords}", numberOfRecords.ToString());

            // A non-2xx status and a JSON null body both give an empty list.
            var response = _httpClient.PostAsJsonAsync(apiPath, sortedData).Result;

            if (response.IsSuccessStatusCode)
            {
                // Deserialize into List<ProductBatchNumberListEntity>
                var batches = response.Content.ReadFromJsonAsync<List<ProductBatchNumberListEntity>>().Result;

                // Check if batches are found; if found, return the list, otherwise return empty list
                return batches ?? new List<ProductBatchNumberListEntity>();
            }

            return new List<ProductBatchNumberListEntity>(); // Return empty list if response is not successful
        }

        /// <summary>
        /// Paging comes from the arguments and the converted sort data goes in the POST body. A
        /// non-2xx status or a null body gives an empty list.
        /// </summary>
        public List<ProductBatchNumberListEntity> GetProductByName(string name, int startingIndex, int numberOfRecords, object sortData)
        {
            var apiPath = (_fileConfig.BaseUrlAPI + _config.ProductByName)
                .Replace("{name}", Uri.EscapeDataString(name ?? string.Empty))
                .Replace("{startingIndex}", startingIndex.ToString())
                .Replace("{numberOfRecords}", numberOfRecords.ToString());
            var response = _httpClient.PostAsJsonAsync(apiPath, CommonBusniess.ConvertToSortDataAPI((PagingControlProject.SortData)sortData)).Result;
            if (!response.IsSuccessStatusCode)
            {
                return new List<ProductBatchNumberListEntity>();
            }
            return response.Content.ReadFromJsonAsync<List<ProductBatchNumberListEntity>>().Result ?? new List<ProductBatchNumberListEntity>();
        }

        /// <summary>
        /// One row per product among those whose name matches the search text.
        /// </summary>
        public List<ProductBatchNumberListEntity> ListDistinctProducts(int startingIndex, int numberOfRecords, object sortData)
        {
            // Duplicates are removed after the server has cut the page. A page of 10 rows holding
            // product A three times and B seven times comes back as 2 rows. DistinctBy keeps the
            // first row for each ProductId in the order the server sent them.
            return GetProductByName(((PagingControlProject.SortData)sortData)?.SearchText, startingIndex, numberOfRecords, sortData)
                .DistinctBy(p => p.ProductId).ToList();
        }

        /// <summary>
        /// The web API has no route for this; nothing calls it.
        /// </summary>
        public ProductEntity GetLastProduct()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The web API has no route for this; nothing calls it.
        /// </summary>
        public bool RemoveAll()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the same route as GetProductByBatchNumber(productId, batchNumber). The escaped
        /// product name goes in {para1`, and the batch number is inserted unescaped. A null body
        /// gives an empty list.
        /// </summary>
        public List<ProductListEntity> GetProductByNameNBatchNumber(string productName, string batchNumber, bool extactMatch = true)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.ProductsIQueryable)
                                                .Replace("{para1}", Uri.EscapeDataString(productName ?? string.Empty))
                                                .Replace("{batchNumber}", batchNumber)
                                                .Replace("{companyId}", compId);



            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result ?? new List<ProductListEntity>();


        }

        /// <summary>
        /// Gets the count by downloading every matching product and taking the list's Count, so all
        /// matching rows are transferred just to get the number. A null body counts as 0.
        /// </summary>
        public int GetTotalProductsCount(object sortData)
        {
            // The as-cast yields null for a missing sortData or one of another type. The search
            // then runs with an empty text instead of throwing.
            var sortedData = sortData as PagingControlProject.SortData;

            string searchText = sortedData?.SearchText?.ToLower();

            if (string.IsNullOrEmpty(searchText))
            {
                searchText = string.Empty; // Default to an empty string if searchText is null or empty
            }

            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            // With no parentheses, the Replace calls apply to the route template before the base
            // URL is put in front. The URL matches the other methods unless BaseUrlAPI itself
            // contains one of these placeholders.
            var apiPath = _fileConfig.BaseUrlAPI + _config.ProductsIQueryableWithSearchText
                .Replace("{searchText}", Uri.EscapeDataString(searchText ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(compId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result?.Count ?? 0;
        }

        /// <summary>
        /// Checks a fixed window of 20 rows from index 0 and returns the boolean the server sends
        /// in the body. A non-2xx status gives false.
        /// </summary>
        public bool IsMoreThanOneProductExistBySameName(string name, object sortData)
        {
            SortDataAPI sortedData = CommonBusniess.ConvertToSortDataAPI((PagingControlProject.SortData)sortData);

            int startingIndex = 0;
            int numberOfRecords = 20;

            var apiPath = (_fileConfig.BaseUrlAPI + _config.IsMoreThanOneProductExistBySameName)
                                                            .Replace("{name}", Uri.EscapeDataString(name ?? string.Empty))
                                                            .Replace("{startingIndex}", startingIndex.ToString())
                                                            .Replace("{numberOfRecords}", numberOfRecords.ToString());

            var response = _httpClient.PostAsJsonAsync(apiPath, sortedData).Result;

            if (response.IsSuccessStatusCode)
            {
                // Deserialize the boolean value from the response content
                var result = response.Content.ReadFromJsonAsync<bool>().Result;
                return result;
            }

            return false; // Return false on unsuccessful response
        }

        /// <summary>
        /// Sends productId, the batch number as {para2} and the company as {para3} to
        /// ProductsIQueryableExcludingOne. A null body gives an empty list.
        /// IsProductCodeAlreadyExist uses the same route with a product code in {para2}.
        /// </summary>
        public List<ProductListEntity> IsProductAlreadyExist(string productId, string batchNumber)
        {
            // Use the IQueryable which ignores the given ProductId
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.ProductsIQueryableExcludingOne)
                                                .Replace("{productId}", productId)
                                                .Replace("{para2}", batchNumber)
                                                .Replace("{para3}", compId);

            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result ?? new List<ProductListEntity>();

        }

        /// <summary>
        /// productId is inserted unescaped while the name is escaped. A null body gives an empty
        /// list.
        /// </summary>
        public List<ProductListEntity> IsProductAlreadyExistByName(string productId, string name)
        {
            // Use the IQueryable which ignores the given ProductId
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.IsProductAlreadyExistByName)
                                                .Replace("{productId}", productId)
                                                .Replace("{name}", Uri.EscapeDataString(name ?? string.Empty))
                                                .Replace("{categoryId}", string.Empty)
                                                .Replace("{subCategoryId}", string.Empty)
                                                .Replace("{companyId}", compId);

            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result ?? new List<ProductListEntity>();

        }

        /// <summary>
        /// Every value, including productId and the company id, is escaped, and null values become
        /// empty segments.
        /// </summary>
        public List<ProductListEntity> IsProductAlreadyExistByName(string productId, string name, string batchNumber, string categoryId, string subcategoryId)
        {
            // Use the IQueryable which ignores the given ProductId
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            // The IsProductAlreadyExistByName path is shared with the two-argument overload, which
            // leaves the category placeholders empty.
            var apiPath = (_fileConfig.BaseUrlAPI + _config.IsProductAlreadyExistByName)
                                                .Replace("{productId}", Uri.EscapeDataString(productId ?? string.Empty))
                                                .Replace("{name}", Uri.EscapeDataString(name ?? string.Empty))
                                                .Replace("{categoryId}", Uri.EscapeDataString(categoryId ?? string.Empty))
                                                .Replace("{subCategoryId}", Uri.EscapeDataString(subcategoryId ?? string.Empty))
                                                .Replace("{companyId}", Uri.EscapeDataString(compId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result ?? new List<ProductListEntity>();


        }

        /// <summary>
        /// Builds exactly the same URL as the five-argument IsProductAlreadyExistByName overload
        /// when given the same productId, name, category and subcategory.
        /// </summary>
        public List<ProductListEntity> IsProductAlreadyExistByNameOnly(string productId, string name, string categoryId, string subcategoryId)
        {
            // Use the IQueryable which ignores the given ProductId
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.IsProductAlreadyExistByName)
                                                .Replace("{productId}", Uri.EscapeDataString(productId ?? string.Empty))
                                                .Replace("{name}", Uri.EscapeDataString(name ?? string.Empty))
                                                .Replace("{categoryId}", Uri.EscapeDataString(categoryId ?? string.Empty))
                                                .Replace("{subCategoryId}", Uri.EscapeDataString(subcategoryId ?? string.Empty))
                                                .Replace("{companyId}", Uri.EscapeDataString(compId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result ?? new List<ProductListEntity>();

        }


        /// <summary>
        /// Fills the shared ProductsIQueryableExcludingOne route with id and the product code, and
        /// answers by the row count. For example, one matching row gives Count 1 and true, and an
        /// empty list gives false.
        /// </summary>
        public bool IsProductCodeAlreadyExist(string productCode,string id)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            var apiPath = (_fileConfig.BaseUrlAPI + _config.ProductsIQueryableExcludingOne)
                                .Replace("{productId}", id)
                                .Replace("{para2}", productCode)
                                .Replace("{para3}", compId);

            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result.Count != 0;
        }


        /// <summary>
        /// Posts the converted sort data to the IsProductHasSingleBatchNumber route, with the name
        /// inserted unescaped, and returns the integer read from the body. A non-2xx status gives
        /// 0.
        /// </summary>
        public int GeBatchNumberCount(string name, string productId, int startingIndex, int numberOfRecords, object sortData)
        {
            SortDataAPI sortedData = CommonBusniess.ConvertToSortDataAPI((PagingControlProject.SortData)sortData);

            var apiPath = (_fileConfig.BaseUrlAPI + _config.IsProductHasSingleBatchNumber)
                                .Replace("{name}", name)
                                .Replace("{startingIndex}", startingIndex.ToString())
                                .Replace("{numberOfRecords}", numberOfRecords.ToString());

            var response = _httpClient.PostAsJsonAsync(apiPath, sortedData).Result;

            // Check if the request was successful
            if (response.IsSuccessStatusCode)
            {
                // Read the result from the response content
                return response.Content.ReadFromJsonAsync<int>().Result;
            }

            // If the request was unsuccessful, return 0 (or handle as needed)
            return 0;
        }

        /// <summary>
        /// The company id is appended as a query string instead of filling a placeholder.
        /// EnsureSuccessStatusCode throws HttpRequestException directly on a non-2xx status, and a
        /// null body gives an empty list.
        /// </summary>
        public List<ProductCategoryEntity> ListProductCategories()
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            // Construct the URL with the query parameter
            var apiPath = $"{_fileConfig.BaseUrlAPI}{_configCategory.ProductCategoryByComId}?companyId={compId}";

            // Make the API request
            var response = _httpClient.GetAsync(apiPath).Result;

            // Ensure the response is successful
            response.EnsureSuccessStatusCode();

            // Deserialize the response content into a list of ProductCategoryEntity
            return response.Content.ReadFromJsonAsync<List<ProductCategoryEntity>>().Result ?? new List<ProductCategoryEntity>();
        }


        /// <summary>
        /// Unpaged search. Fetches every product matching the escaped text for the selected
        /// company, and a null body gives an empty list.
        /// </summary>
        public List<ProductListEntity> ListProducts(string searchText)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            var apiPath = (_fileConfig.BaseUrlAPI + _config.ProductsIQueryableWithSearchText)
                .Replace("{searchText}", Uri.EscapeDataString(searchText ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(compId ?? string.Empty));

            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result ?? new List<ProductListEntity>();
        }

        /// <summary>
        /// Paged listing. The POST body carries the search text, company, client and
        /// separate-products flag, overwriting whatever the caller's SortData held for those fields
        /// after conversion.
        /// </summary>
        public List<ProductListEntity> ListProducts(int startingIndex, int numberOfRecords, object sortData)
        {
            SortDataProductAPI sortedData = CommonBusniess.ConvertToSortDataProductAPI((PagingControlProject.SortData)sortData);
            // Lower-cased, with null turned into an empty string. For example, "Soap" is sent as
            // "soap".
            sortedData.SearchText = sortedData.SearchText?.ToLower() ?? "";
            sortedData.CompanyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            sortedData.IsSeparateProductForEveryCompany = Common.CommonInfo.IsSeparateProductsForEveryCompany;
            sortedData.ClientId = Common.CommonInfo.ClientId;



            // Replace {startingIndex} and {numberOfRecords} in the URL
            var path = _config.ProductsByRange
                            .Replace("{startingIndex}", startingIndex.ToString())
                            .Replace("{numberOfRecords}", numberOfRecords.ToString());

            // The paging placeholders were replaced in the route alone, so the base URL is added
            // only afterwards.
            var completeApiPath = _fileConfig.BaseUrlAPI + path;

            var response = _httpClient.PostAsJsonAsync(completeApiPath, sortedData).Result;


            // Unlike most list methods here, a non-2xx status throws HttpRequestException instead
            // of returning an empty list.
            response.EnsureSuccessStatusCode(); // Ensure the request was successful

            // Deserialize the response and return the list of ProductListEntity
            return response.Content.ReadFromJsonAsync<List<ProductListEntity>>().Result ?? new List<ProductListEntity>();
        }

        /// <summary>
        /// A null categoryId, which is the default, becomes an empty {categoryId} segment. Both
        /// values are escaped.
        /// </summary>
        public List<ProductListEntity> ListProductsById(string categoryId = null)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            // Construct the correct API path with escaped parameters
            var apiPath = (_fileConfig.BaseUrlAPI + _config.ListProductsByCategoryId)
                .Replace("{categoryId}", Uri.EscapeDataString(categoryId ?? string.Empty))
                .Replace("{companyId}", Uri.EscapeDataString(compId ?? string.Empty));

            // Perform the GET request
            return _httpClient.GetFromJsonAsync<List<ProductListEntity>>(apiPath).Result ?? new List<ProductListEntity>();
        }

        /// <summary>
        /// POSTs the mapped ProductUpdateDTO to the ModifyProduct route. The ProductEntity overload
        /// sends the same DTO type to the same route with PUT.
        /// </summary>
        public bool ModifyProduct(ProductListEntity product)
        {
            var productDto = _commonFunc.Map<ProductListEntity, ProductUpdateDTO>(product);

            string postURL = _fileConfig.BaseUrlAPI + _config.ModifyProduct;

            var result = _httpClient.PostAsJsonAsync(postURL, productDto).Result;

            if (result.IsSuccessStatusCode)
            {
                //Clear Cache
                var apiUrl = _apiPath.GetAPIPathForProductSearchWithCategory(0, 10, "", "", "", CommonInfo.SelectedCompanyId);

                // Only the path for index 0, 10 records, empty filter strings and the selected
                // company is handed to CacheStorage.ClearCache. Other pages and filtered searches
                // are not passed. The same step follows each successful NewProduct and
                // ModifyProduct call.
                CacheStorage.ClearCache(_memoryCache, apiUrl);

            }

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends PUT rather than POST, to the same ModifyProduct route as the ProductListEntity
        /// overload.
        /// </summary>
        public bool ModifyProduct(ProductEntity product)
        {
            var productDto = _commonFunc.Map<ProductEntity, ProductUpdateDTO>(product);

            string postURL = _fileConfig.BaseUrlAPI + _config.ModifyProduct;

            var result = _httpClient.PutAsJsonAsync(postURL, productDto).Result;

            if (result.IsSuccessStatusCode)
            {
                //Clear Cache
                var apiUrl = _apiPath.GetAPIPathForProductSearchWithCategory(0, 10, "", "", "", CommonInfo.SelectedCompanyId);

                CacheStorage.ClearCache(_memoryCache, apiUrl);

            }

            return result.IsSuccessStatusCode;

        }

        /// <summary>
        /// A null category or subcategory stays null in the wrapper, so the JSON carries nulls for
        /// those parts.
        /// </summary>
        public bool ModifyProduct(ProductListEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity)
        {
            // Map product and its category/subcategory
            var productDto = _commonFunc.Map<ProductListEntity, ProductUpdateDTO>(product);
            var categoryDto = productCategoryEntity != null ? _commonFunc.Map<ProductCategoryEntity, ProductCategoryUpdateDTO>(productCategoryEntity) : null;
            var subCategoryDto = productSubCategoryEntity != null ? _commonFunc.Map<ProductSubCategoryEntity, ProductSubCategoryUpdateDTO>(productSubCategoryEntity) : null;

            // Combine product and category/subcategory in one object
            var productAndCategory = new ProductAndCategoryUpdate
            {
                ProductUpdateDTO = productDto,
                ProductCategoryUpdateDTO = categoryDto,
                ProductSubCategoryUpdateDTO = subCategoryDto
            };

            // Define the API endpoint
            string postURL = _fileConfig.BaseUrlAPI + _config.ModifyProductWithCategory;

            // Send a POST request
            var result = _httpClient.PostAsJsonAsync(postURL, productAndCategory).Result;

            if (result.IsSuccessStatusCode)
            {
                //Clear Cache
                var apiUrl = _apiPath.GetAPIPathForProductSearchWithCategory(0, 10, "", "", "", CommonInfo.SelectedCompanyId);

                CacheStorage.ClearCache(_memoryCache, apiUrl);
            }


            return result.IsSuccessStatusCode;
        }


        /// <summary>
        /// Built as an anonymous object with the same three property names as
        /// ProductAndCategoryUpdate, so the JSON keys match that overload. The category parts are
        /// mapped to the Post types instead of the UpdateDTO types.
        /// </summary>
        public bool ModifyProduct(ProductEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity)
        {
            // Map product and its category/subcategory
            var productDto = _commonFunc.Map<ProductEntity, ProductUpdateDTO>(product);

            ProductCategoryPost categoryDto = null;
            if (productCategoryEntity != null)
            {
                categoryDto = _commonFunc.Map<ProductCategoryEntity, ProductCategoryPost>(productCategoryEntity);
            }

            ProductSubCategoryPost subCategoryDto = null;
            if (productSubCategoryEntity != null)
            {
                subCategoryDto = _commonFunc.Map<ProductSubCategoryEntity, ProductSubCategoryPost>(productSubCategoryEntity);
            }

            // Combine product and category/subcategory in one object
            var productAndCategory = new
            {
                ProductUpdateDTO = productDto,
                ProductCategoryUpdateDTO = categoryDto,
                ProductSubCategoryUpdateDTO = subCategoryDto
            };

            // Define the API endpoint
            string postURL = _fileConfig.BaseUrlAPI + _config.ModifyProductWithCategory;

            // Send a POST request
            var result = _httpClient.PostAsJsonAsync(postURL, productAndCategory).Result;

            if (result.IsSuccessStatusCode)
            {
                //Clear Cache
                var apiUrl = _apiPath.GetAPIPathForProductSearchWithCategory(0, 10, "", "", "", CommonInfo.SelectedCompanyId);

                CacheStorage.ClearCache(_memoryCache, apiUrl);
            }

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Null code or batch lists are sent as empty lists, so the JSON always has arrays in those
        /// places. A null category or subcategory is sent as null.
        /// </summary>
        public bool ModifyProduct(ProductListEntity product, List<ProductCodeEntity> productCodeList, List<BatchNumberEntity> batchNumberList, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity)
        {

            var productDto = _commonFunc.Map<UnitOfWorkDemo.Core.Models.Product.ProductUpdateDTO>(product);

            // Map each ProductCodeEntity to ProductCodeUpdateDTO
            var productCodeListDTO = productCodeList?.Select(code => _commonFunc.Map<ProductCodeEntity, ProductCodeUpdateDTO>(code)).ToList() ?? new List<ProductCodeUpdateDTO>();

            // Map each BatchNumberEntity to BatchNumberUpdateDTO
            var batchNumberListDTO = batchNumberList?.Select(batch => _commonFunc.Map<BatchNumberEntity, BatchNumberUpdateDTO>(batch)).ToList() ?? new List<BatchNumberUpdateDTO>();

            // Map ProductCategoryEntity and ProductSubCategoryEntity to their respective DTOs
            var categoryDto = productCategoryEntity != null ? _commonFunc.Map<ProductCategoryEntity, ProductCategoryUpdateDTO>(productCategoryEntity) : null;
            var subCategoryDto = productSubCategoryEntity != null ? _commonFunc.Map<ProductSubCategoryEntity, ProductSubCategoryUpdateDTO>(productSubCategoryEntity) : null;

            // Combine the product, codes, batch numbers, category, and subcategory into one object
            var productAndCodeNBatchNumbers = new UnitOfWorkDemo.Core.Models.Product.ProductAndCodeNBatchNumberUpdate
            {
                ProductUpdateDTO = productDto,
                ProductCodeUpdateDTO = productCodeListDTO,
                ProductBatchUpdateDTO = batchNumberListDTO,
                ProductCategoryUpdateDTO = categoryDto,
                ProductSubCategoryUpdateDTO = subCategoryDto
            };

            // Define the API endpoint
            string postURL = _fileConfig.BaseUrlAPI + _config.ModifyProductWithCodesNBatch;

            // Send a POST request to update the product with codes and batch numbers
            var result = _httpClient.PostAsJsonAsync(postURL, productAndCodeNBatchNumbers).Result;

            if (result.IsSuccessStatusCode)
            {
                //Clear Cache
                var apiUrl = _apiPath.GetAPIPathForProductSearchWithCategory(0, 10, "", "", "", CommonInfo.SelectedCompanyId);

                CacheStorage.ClearCache(_memoryCache, apiUrl);

            }

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Maps to ProductCategoryPost and sends PUT. No audit fields are stamped and no cache is
        /// cleared, unlike the product writes.
        /// </summary>
        public bool ModifyProductCategory(ProductCategoryEntity category)
        {
            var categoryNew = _commonFunc.Map<ProductCategoryEntity, ProductCategoryPost>(category);

            string postURL = _fileConfig.BaseUrlAPI + _configCategory.ModifyProductCategory;

            var result = _httpClient.PutAsJsonAsync(postURL, categoryNew).Result;

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// UpdateCommonProperties runs before mapping so the company, client, audit fields and any
        /// new Guid end up in the DTO.
        /// </summary>
        public bool NewProduct(ProductListEntity product)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            UpdateCommonProperties(product, compId);

            ProductNewDTO productDto = _commonFunc.Map<ProductListEntity, ProductNewDTO>(product);

            string postURL = _fileConfig.BaseUrlAPI + _config.AddProduct;

            var result = _httpClient.PostAsJsonAsync(postURL, productDto).Result;

            if (result.IsSuccessStatusCode)
            {
                //Clear Cache
                var apiUrl = _apiPath.GetAPIPathForProductSearchWithCategory(0, 10, "", "", "", CommonInfo.SelectedCompanyId);

                CacheStorage.ClearCache(_memoryCache, apiUrl);
              
            }

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Stamps all three entities with the same company id. The category and subcategory
        /// overloads return early for null arguments, so either may be omitted.
        /// </summary>
        public bool NewProduct(ProductListEntity product, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity)
        {
            var compId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            UpdateCommonProperties(product, compId);
            UpdateCommonProperties(productCategoryEntity,compId);
            UpdateCommonProperties(productSubCategoryEntity, compId);

            // Map product and its category/subcategory
            var productDto = _commonFunc.Map<ProductNewDTO>(product);

            ProductCategoryPost? categoryDto = null;
            if (productCategoryEntity != null)
            {
                categoryDto = _commonFunc.Map<ProductCategoryPost>(productCategoryEntity);
                // Links the product to its category by copying the mapped category Id into the
                // product DTO. The subcategory Id is copied the same way just below.
                productDto.CategoryId = categoryDto.Id;
            }

            ProductSubCategoryPost? subCategoryDto = null;
            if (productSubCategoryEntity != null)
            {
                subCategoryDto = _commonFunc.Map<ProductSubCategoryPost>(productSubCategoryEntity);
                productDto.SubcategoryId = subCategoryDto.Id;
            }

            // Combine product and category/subcategory in one object
            var productAndCategory = new ProductAndCategoryNew
            {
                ProductNewDTO = productDto,
                ProductCategoryNewDTO = categoryDto,
                ProductSubCategoryNewDTO = subCategoryDto
            };

            // Define the API endpoint
            string postURL = _fileConfig.BaseUrlAPI + _config.AddProductWithCategory;

            // Send a POST request
            var result = _httpClient.PostAsJsonAsync(postURL, productAndCategory).Result;

            if (result.IsSuccessStatusCode)
            {
                //Clear Cache
                var apiUrl = _apiPath.GetAPIPathForProductSearchWithCategory(0, 10, "", "", "", CommonInfo.SelectedCompanyId);

                CacheStorage.ClearCache(_memoryCache, apiUrl);
            }

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Takes the company from CommonInfo.SelectedCompanyId directly and stamps only the
        /// product. The category and subcategory are mapped as passed, and their Ids are not copied
        /// into the product DTO.
        /// </summary>
        public bool NewProduct(ProductListEntity product, List<ProductCodeEntity> listProductCodes, List<BatchNumberEntity> listBatchNumbers, ProductCategoryEntity productCategoryEntity, ProductSubCategoryEntity productSubCategoryEntity)
        {
            var compId = CommonInfo.SelectedCompanyId;

            UpdateCommonProperties(product, compId);

            // Map the product to ProductNewDTO
            var productDto = _commonFunc.Map<ProductNewDTO>(product);

            // Ensure that ProductCodeListDTO is not null and properly map the product codes
            List<ProductCodeNewDTO> productCodeListDTO = new List<ProductCodeNewDTO>();

            // A null list and an empty list both leave productCodeListDTO empty, so the JSON
            // carries an empty array rather than null. Batch numbers follow the same rule below.
            if (listProductCodes != null && listProductCodes.Any())
            {
                productCodeListDTO = listProductCodes.Select(code => _commonFunc.Map<ProductCodeEntity, ProductCodeNewDTO>(code)).ToList();
            }

            // Ensure that ProductBatchDTO is not null and properly map the batch numbers
            List<BatchNumberDTO> productBatchDTO = new List<BatchNumberDTO>();

            if (listBatchNumbers != null && listBatchNumbers.Any())
            {
                productBatchDTO = listBatchNumbers.Select(batch => _commonFunc.Map<BatchNumberEntity, BatchNumberDTO>(batch)).ToList();
            }

            // Map the category and subcategory
            ProductCategoryPost? categoryDto = null;
            if (productCategoryEntity != null)
            {
                categoryDto = _commonFunc.Map<ProductCategoryEntity, ProductCategoryPost>(productCategoryEntity);
            }

            ProductSubCategoryPost? subCategoryDto = null;
            if (productSubCategoryEntity != null)
            {
                subCategoryDto = _commonFunc.Map<ProductSubCategoryEntity, ProductSubCategoryPost>(productSubCategoryEntity);
            }

            // Combine the product, codes, batch numbers, category, and subcategory into one object
            var productAndCodeNBatchNumbers = new ProductAndCodeNBatchNew
            {
                ProductNewDTO = productDto,
                BatchNumbers = productBatchDTO,
                ProductCodeNewDTO = productCodeListDTO,
                ProductCategoryNewDTO = categoryDto,
                ProductSubCategoryNewDTO = subCategoryDto
            };

            // Define the API endpoint
            string postURL = _fileConfig.BaseUrlAPI + _config.AddProductWithCodesNBatch;

            // Send a POST request to add the product with codes and batch numbers
            var result = _httpClient.PostAsJsonAsync(postURL, productAndCodeNBatchNumbers).Result;

            if (result.IsSuccessStatusCode)
            {
                //Clear Cache
                var apiUrl = _apiPath.GetAPIPathForProductSearchWithCategory(0, 10, "", "", "", CommonInfo.SelectedCompanyId);

                CacheStorage.ClearCache(_memoryCache, apiUrl);
            }

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Stamps company and audit fields through the one-argument overload, maps to
        /// ProductCategoryPost, and POSTs to AddProductCategory. No cache is cleared.
        /// </summary>
        public bool NewProductCategory(ProductCategoryEntity category)
        {
            UpdateCommonProperties(category);

            var categoryDto = _commonFunc.Map<ProductCategoryEntity, ProductCategoryPost>(category);

            string postURL = _fileConfig.BaseUrlAPI + _configCategory.AddProductCategory;

            var result = _httpClient.PostAsJsonAsync(postURL, categoryDto).Result;

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// CompanyId and ClientId are filled only when missing, so an existing product keeps its
        /// owner, while the audit fields are always overwritten. A new Guid is made only when Id is
        /// "0" or empty. For example, Id "0" gets a fresh Guid and Id "42" keeps its Guid.
        /// </summary>
        internal static void UpdateCommonProperties(ProductListEntity product, string companyId)
        {
            if (string.IsNullOrEmpty(product.CompanyId))
            {
                product.CompanyId = companyId;
            }

            // Both a null ClientId and an empty Guid count as missing and are replaced by
            // CommonInfo.ClientId.
            if (product.ClientId == Guid.Empty || product.ClientId == null)
            {
                product.ClientId = CommonInfo.ClientId;
            }

            product.IsUpdated = true;
            product.LastUpdatedTime = DateTime.Now;
            // Falls back to the machine name when no user is logged in, so LastUpdatedBy is not
            // left null unless both values are null.
            product.LastUpdatedBy = (CommonInfo.LoggedInUserId == null) ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;

            if (product.Id == "0" || string.IsNullOrEmpty(product.Id))
            {
                product.Guid = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Unlike the product version, this overwrites ClientId and CompanyId unconditionally. A
        /// null entity is ignored so that optional categories can be passed.
        /// </summary>
        private void UpdateCommonProperties(ProductCategoryEntity productCategoryEntity, string companyId)
        {
            if (productCategoryEntity == null)
            {
                return;
            }

            productCategoryEntity.ClientId = CommonInfo.ClientId;
            productCategoryEntity.CompanyId = companyId;
            productCategoryEntity.IsUpdated = true;
            productCategoryEntity.LastUpdatedTime = DateTime.Now;
            productCategoryEntity.LastUpdatedBy = (CommonInfo.LoggedInUserId == null) ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;

            if (productCategoryEntity.Id == "0" || string.IsNullOrEmpty(productCategoryEntity.Id))
            {
                productCategoryEntity.Guid = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Same rules as the two-argument category overload, applied to a subcategory.
        /// </summary>
        private void UpdateCommonProperties(ProductSubCategoryEntity productSubCategoryEntity, string companyId)
        {
            if (productSubCategoryEntity == null)
            {
                return;
            }

            productSubCategoryEntity.ClientId = CommonInfo.ClientId;
            productSubCategoryEntity.CompanyId = companyId;
            productSubCategoryEntity.IsUpdated = true;
            productSubCategoryEntity.LastUpdatedTime = DateTime.Now;
            productSubCategoryEntity.LastUpdatedBy = (CommonInfo.LoggedInUserId == null) ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;

            if (productSubCategoryEntity.Id == "0" || string.IsNullOrEmpty(productSubCategoryEntity.Id))
            {
                productSubCategoryEntity.Guid = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Used by NewProductCategory. It reads the company through _commonFunc itself and leaves
        /// ClientId untouched, unlike the two-argument category overload.
        /// </summary>
        private void UpdateCommonProperties(ProductCategoryEntity categoryEntity)
        {
            categoryEntity.CompanyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            categoryEntity.IsUpdated = true;
            categoryEntity.LastUpdatedTime = DateTime.Now;
            categoryEntity.LastUpdatedBy = (CommonInfo.LoggedInUserId == null) ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;

            if (categoryEntity.Id == "0" || string.IsNullOrEmpty(categoryEntity.Id))
            {
                categoryEntity.Guid = Guid.NewGuid();
            }
        }

        /// <summary>
        /// GetCurrentMethod in this static initializer resolves to the type's static constructor,
        /// so the logger is named after this class. Only the two GetProductById methods write to
        /// it.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }
}
