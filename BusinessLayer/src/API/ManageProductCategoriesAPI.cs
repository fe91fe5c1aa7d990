/*
 * Wraps a remote product-category web service behind IManageProductCategory, turning each call
 * into a blocking HTTP request and mapping the JSON replies to ProductCategoryEntity. Every URL
 * starts from the injected file config's BaseUrlAPI followed by a path from
 * ConfigReadProductCategory, and most company-scoped calls add the id returned by the mapper's
 * GetSelectedCompanyId. The parameterless and search-text list methods both funnel into the paged
 * overload, and the count method reads the same SortData search text. GetCategoryById is the only
 * method that reads and fills the injected memory cache. Async calls are completed with .Result,
 * so the calling thread blocks until the service answers.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using CommonLib;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using UnitOfWorkDemo.Core.Models.Common;
using Common;
using static System.Net.WebRequestMethods;
using UnitOfWorkDemo.Core.Models.ProductCategory;
using System.ComponentModel;
using System.Text.Json;
using UnitOfWorkDemo.Core.Models;
using Microsoft.Extensions.Caching.Memory;

namespace BusinessLayer.API
{
    public class ManageProductCategoriesAPI : IManageProductCategory
    {
        /// <summary>
        /// One HttpClient is created per instance in the constructor and reused by every request
        /// this instance makes.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Holds the relative endpoint paths appended to BaseUrlAPI; ProductCategoryByComId and
        /// ProductCategoriesByRange build their own copy instead of reading this field.
        /// </summary>
        private readonly ConfigReadProductCategory _config;
        /// <summary>
        /// Created directly rather than injected; it converts between entity and post models and
        /// also supplies the selected company id.
        /// </summary>
        private readonly ICommonFuncDI _mapper;
        private IFileConfig _fileConfig;
        private IMemoryCache _memoryCache;
        public ManageProductCategoriesAPI(IFileConfig fileConfig, IMemoryCache memoryCache)
        {
            _httpClient = new HttpClient();
            _config = new ConfigReadProductCategory();
            _mapper = new CommonFuncDI();
            _fileConfig = fileConfig;
            //inject the memory caching here               
            _memoryCache = memoryCache;
        }

        /// <summary>
        /// Maps the entity to ProductCategoryPost and POSTs it, returning only whether the status
        /// code was a success; the response body is not read. NewProductCategory instead builds the
        /// post by hand, stamps the company id and returns the bool the service sends back.
        /// </summary>
        public bool AddProductCategory(ProductCategoryEntity productCategory)
        {
            try
            {
                var sampleProductCategory = _mapper.Map<ProductCategoryEntity, UnitOfWorkDemo.Core.Models.ProductCategory.ProductCategoryPost>(productCategory);
                string url = _fileConfig.BaseUrlAPI + _config.AddProductCategory;
                var response = _httpClient.PostAsJsonAsync<UnitOfWorkDemo.Core.Models.ProductCategory.ProductCategoryPost>(url, sampleProductCategory).Result;
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                // throw; rethrows the original exception with its stack trace, so these try/catch
                // blocks pass every failure to the caller unchanged.
                throw;
            }
        }

        public bool RemoveProductCategory(ProductCategoryEntity productCategory)
        {
            try
            {
                // The null-conditional makes a null category and a category with a null Id both
                // fail here, before any request is sent.
                if (productCategory?.Id == null)
                {
                    throw new ArgumentException("Product Category ID cannot be null.");
                }
                // The id is concatenated directly after the configured path, with no company id;
                // DeleteProductCategory instead passes productCategoryId and companyId as query
                // parameters.
                string url = _fileConfig.BaseUrlAPI + _config.RemoveProductCategory + productCategory.Id;
                var response = _httpClient.DeleteAsync(url).Result;
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public List<ProductCategoryEntity> ListProductCategories()
        {
            try
            {
                // Builds a Name-ascending SortData with an empty string as its last argument;
                // ListProductCategories(string) passes the search text in that same position.
                var sortData = new PagingControlProject.SortData("Name",System.ComponentModel.ListSortDirection.Ascending,"");
                // Starting at 0 with int.MaxValue records asks the paged overload for the whole
                // list in one request.
                return ListProductCategories(0, int.MaxValue, sortData);
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        public bool ModifyProductCategory(ProductCategoryEntity productCategory)
        {
            try
            {
                // Same mapping and status-only result as AddProductCategory, but sent as a PUT to
                // the modify path.
                var sampleProductCategory = _mapper.Map<ProductCategoryEntity, UnitOfWorkDemo.Core.Models.ProductCategory.ProductCategoryPost>(productCategory);
                string url = _fileConfig.BaseUrlAPI + _config.ModifyProductCategory;
                var response = _httpClient.PutAsJsonAsync<UnitOfWorkDemo.Core.Models.ProductCategory.ProductCategoryPost>(url, sampleProductCategory).Result;
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public List<ProductCategoryEntity> ProductCategoryById(string productCategoryId)
        {
            try
            {

                // Whitespace-only ids are rejected as well, so an id of "   " throws here and
                // sends no request.
                if (string.IsNullOrWhiteSpace(productCategoryId))
                {
                    throw new ArgumentException("Product category ID cannot be null or empty.");
                }

                // Construct the URL
                string url = _fileConfig.BaseUrlAPI + _config.ProductCategoryById + productCategoryId;

                // Make the GET request
                var response = _httpClient.GetFromJsonAsync<ProductCategoryEntity?>(url).Result;
     
                // GetFromJsonAsync throws for a non-success status, which surfaces as an
                // AggregateException through .Result; only a JSON null body gives the empty list,
                // otherwise the single entity is wrapped in a one-item list.
                return response == null ? new List<ProductCategoryEntity>() : new List<ProductCategoryEntity> { response };
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Same shape as ProductCategoryById, except that the name is escaped with
        /// Uri.EscapeDataString so spaces and reserved characters stay part of the value.
        /// </summary>
        public List<ProductCategoryEntity> ProductCategoryByName(string name)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new ArgumentException("Product category name cannot be null or empty.");
                }

                // Construct the URL
                string url = _fileConfig.BaseUrlAPI + _config.ProductCategoryByName + Uri.EscapeDataString(name);

                // Make the GET request
                var response = _httpClient.GetFromJsonAsync<ProductCategoryEntity?>(url).Result;

                

                return response == null ? new List<ProductCategoryEntity>() : new List<ProductCategoryEntity> { response };
                
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Failures here never reach the caller: any exception, including a non-success status
        /// raised by EnsureSuccessStatusCode, is written to the console and an empty list is
        /// returned.
        /// </summary>
        public List<ProductCategoryEntity> ProductCategoryByComId(string companyId)
        {
            try
            {
                // This local shadows the _config field with a fresh instance.
                var _config = new ConfigReadProductCategory();
                // The companyId comes from the argument, not from the selected company.
                string url = _fileConfig.BaseUrlAPI + _config.ProductCategoryByComId + "?companyId=" + companyId;
                var response = _httpClient.GetAsync(url).Result;
                response.EnsureSuccessStatusCode();
                // A JSON null body also yields an empty list rather than null.
                return response.Content.ReadFromJsonAsync<List<ProductCategoryEntity>>().Result ?? new List<ProductCategoryEntity>();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error fetching product categories: {ex.Message}");
                return new List<ProductCategoryEntity>();
            }

        }
        /// <summary>
        /// The paging values travel in the query string while sortDataAPI goes as the JSON body;
        /// errors are handled as in ProductCategoryByComId, so a 500 reply logs its message and
        /// returns an empty list.
        /// </summary>
        public List<ProductCategoryEntity> ProductCategoriesByRange(int startingIndex, int numberOfRecords, SortDataAPI sortDataAPI)
        {
            try
            {
                var _config = new ConfigReadProductCategory();
                string url = $"{_fileConfig.BaseUrlAPI}{_config.ProductCategoriesByRange}?startingIndex={startingIndex}&numberOfRecords={numberOfRecords}";
                var response = _httpClient.PostAsync(url, JsonContent.Create(sortDataAPI)).Result;
                response.EnsureSuccessStatusCode();
                return response.Content.ReadFromJsonAsync<List<ProductCategoryEntity>>().Result ?? new List<ProductCategoryEntity>();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error fetching product categories by range: {ex.Message}");
                return new List<ProductCategoryEntity>();
            }

        }
        /// <summary>
        /// Returns null for a null or empty id or a non-success reply; a successful fetch is mapped
        /// from ProductCategoryPost and stored, so a second call with the same id skips the HTTP
        /// request.
        /// </summary>
        public ProductCategoryEntity GetCategoryById(string categoryId)
        {
            if (string.IsNullOrEmpty(categoryId))
                return null;
            
            //if found in the cache then simply return it 
            if (_memoryCache.TryGetValue(categoryId, out ProductCategoryEntity productCategoryEntity))
            {
                // Entries are keyed by categoryId alone, which is why this lookup can run before
                // the selected company id is read.
                return productCategoryEntity;
            }

            string _userCompanyId = Convert.ToString(_mapper.GetSelectedCompanyId());
            // The id is escaped before being appended, and BuildPath is then given the name
            // companyId with the selected company id.
            string url = StringExtensions.BuildPath(_fileConfig.BaseUrlAPI + _config.ProductCategoryById + Uri.EscapeDataString(categoryId??string.Empty), "companyId", _userCompanyId);
            var response = _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                // The body is read as ProductCategoryPost, the service's post model, and mapped to
                // the entity the caller receives.
                var postponedProductCategory = response.Content.ReadFromJsonAsync<ProductCategoryPost>().Result;

                var productCategory = _mapper.Map<ProductCategoryEntity>(postponedProductCategory);

                //add in the cache for future search
                CacheStorage.AddInCache(_memoryCache, categoryId, productCategory);

                return productCategory;
            }
            return null;
        }
        /// <summary>
        /// Builds the same kind of request as GetCategoryById but from the escaped name, and it has
        /// no cache, so every call goes to the service.
        /// </summary>
        public ProductCategoryEntity GetCategoryByName(string categoryName)
        {
            if (string.IsNullOrEmpty(categoryName))
                return null;            
            string _userCompanyId = Convert.ToString(_mapper.GetSelectedCompanyId());                        
            var url = _fileConfig.BaseUrlAPI + _config.ProductCategoryByName + Uri.EscapeDataString(categoryName??string.Empty);                        
            url= StringExtensions.BuildPath(url, "companyId", _userCompanyId);
            var response = _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                var postponedProductCategory = response.Content.ReadFromJsonAsync<ProductCategoryPost>().Result;
                return _mapper.Map<ProductCategoryEntity>(postponedProductCategory);
            }
            return null;
        }
        /// <summary>
        /// Identical to the parameterless overload except that searchText is placed in the SortData
        /// and so forwarded as SortDataAPI.SearchText.
        /// </summary>
        public List<ProductCategoryEntity> ListProductCategories(string searchText)
        {
            try
            {
                var sortData = new PagingControlProject.SortData("Name", System.ComponentModel.ListSortDirection.Ascending, searchText);
                return ListProductCategories(0, int.MaxValue, sortData);
            }
            catch (Exception ex)
            {
                throw;
            }
        }   
        /// <summary>
        /// The untyped sortData is cast with as to PagingControlProject.SortData; only its
        /// SearchText is sent, along with the selected company id, and the body is read as an int.
        /// A non-success reply gives 0.
        /// </summary>
        public int GetTotalProductsCategoryCount(object sortData)
        {
            try
            {
                
                var _sortData = sortData as PagingControlProject.SortData;
               
                string _userCompanyId = Convert.ToString(_mapper.GetSelectedCompanyId());
                string url = $"{_fileConfig.BaseUrlAPI}{_config.GetTotalProductsCategoryCount}?searchText={_sortData.SearchText}&companyId={_userCompanyId}";
                var response = _httpClient.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    return response.Content.ReadFromJsonAsync<int>().Result;
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw;
            }
        }       
        public List<ProductCategoryEntity> ListProductCategories(int startingIndex, int numberOfRecords, object sortData)
        {
            try
            {
                var _sortData = sortData as PagingControlProject.SortData;                
                string _userCompanyId = Convert.ToString(_mapper.GetSelectedCompanyId());
                // Three nested BuildPath calls run innermost first: for startingIndex 20 and
                // numberOfRecords 10, BuildPath receives startingIndex with 20, then
                // numberOfRecords with 10, then companyId with the selected id.
                string _url = StringExtensions.BuildPath(StringExtensions.BuildPath(StringExtensions.BuildPath(_fileConfig.BaseUrlAPI + _config.ListProductCategories, "startingIndex", startingIndex), "numberOfRecords", numberOfRecords),"companyId",_userCompanyId);
                // Only SearchText and the company id reach the POST body; the sort column and
                // direction held in SortData are not sent.
                SortDataAPI sortDataAPI = new SortDataAPI
                {                    
                    SearchText = _sortData.SearchText,
                        CompanyId=_userCompanyId
                };
                var json = System.Text.Json.JsonSerializer.Serialize(sortDataAPI);
                var response = _httpClient.PostAsJsonAsync<SortDataAPI>(_url, sortDataAPI).Result;
                if (response.IsSuccessStatusCode)
                {
                    var List = new List<ProductCategoryEntity>();
                    var lstProductCategories = response.Content.ReadFromJsonAsync<List<ProductCategoryPost>>().Result;
                    // Each returned ProductCategoryPost is mapped to an entity and added in the
                    // order the service sent them.
                    for (int i = 0; i < lstProductCategories.Count; i++)                    
                        List.Add(_mapper.Map<ProductCategoryEntity>(lstProductCategories[i]));                   
                    return List;
                }
                // A non-success status returns null here, not an empty list.
                return null;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        
        /// <summary>
        /// The post is built from Category and Id plus the selected company id, and the reply body
        /// is read as a bool, so true requires both a success status and a true body.
        /// </summary>
        public bool NewProductCategory(ProductCategoryEntity category)
        {
            string _userCompanyId = Convert.ToString(_mapper.GetSelectedCompanyId());
            string url = _fileConfig.BaseUrlAPI + _config.AddProductCategory;
            ProductCategoryPost newPostProductCategory = new ProductCategoryPost()
            {
                Category = category.Category,
                CompanyId = _userCompanyId,
                Id = category.Id                
            };
            var response = _httpClient.PostAsJsonAsync<ProductCategoryPost>(url, newPostProductCategory).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<bool>().Result;
            }

            return false;
        }

        
        /// <summary>
        /// Sends the category id and the selected company id as query parameters and, like
        /// NewProductCategory, returns the bool in the body, with false for any non-success status.
        /// </summary>
        public bool DeleteProductCategory(ProductCategoryEntity category)
        {
            string _userCompanyId = Convert.ToString(_mapper.GetSelectedCompanyId());
            string url = $"{_fileConfig.BaseUrlAPI}{_config.RemoveProductCategory}?productCategoryId={category.Id}&companyId={_userCompanyId}";
            var response = _httpClient.DeleteAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<bool>().Result;
            }
            return false;
        }


    }

}
