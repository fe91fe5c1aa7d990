/*
 * Implements product subcategory create, read, update, delete, count and listing by calling a
 * remote HTTP API and blocking on each call until it completes. Every request URL is the
 * configured API base address followed by a per-operation path from the subcategory configuration
 * object. The selected company id comes from CommonInfo in some methods and from the mapper helper
 * in others. List results arrive as post DTOs and are mapped back to entities. Non-success
 * responses become false, null, 0 or an empty entity depending on the method.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using Common;
using CommonLib;
using EntityLayer;
using log4net;
using PagingControlProject;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using UnitOfWorkDemo.Core.Models.Common;
using UnitOfWorkDemo.Core.Models.ProductSubCategory;

namespace BusinessLayer.API
{
    public class ManageProductsSubCategoriesAPI : IManageProductsSubCategories
    {
        /// <summary>
        /// Created per instance in the constructor and reused by every request this object makes.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Supplies the relative endpoint paths that each method appends to the base URL.
        /// </summary>
        private readonly ConfigReadProductSubCategory _config;
        /// <summary>
        /// Used both for entity/DTO mapping and for reading the selected company id.
        /// </summary>
        private readonly ICommonFuncDI _mapper;
        private IFileConfig _fileConfig;

        public ManageProductsSubCategoriesAPI(IServiceProvider serviceProvider, IFileConfig fileConfig)
        {
            _httpClient = new HttpClient();
            _config = new ConfigReadProductSubCategory();
            _mapper = new CommonFuncDI();
            _fileConfig = fileConfig;
        }

        public bool DeleteProductSubCategory(ProductSubCategoryEntity subcategory)
        {
            try
            {
                // Also catches a null subcategory, because the null-conditional makes the
                // comparison true, so callers get an ArgumentException instead of a
                // NullReferenceException.
                if (subcategory?.Id == null)
                {
                    throw new ArgumentException("Product SubCategory ID cannot be null.");
                }

                // Build the URI with the ID in the path
                var url = _fileConfig.BaseUrlAPI + _config.RemoveProductSubCategory + subcategory.Id;

                // Send the DELETE request
                HttpResponseMessage response = _httpClient.DeleteAsync(url).Result;
                // An HTTP error status yields false rather than an exception; transport failures
                // surface from Result wrapped in an AggregateException.
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace; the catch adds no handling.
                throw;
            }
        }
        public ProductSubCategoryEntity GetProductSubCategoryById(string subcategoryId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(subcategoryId))
                {
                    throw new ArgumentException("Product subcategory ID cannot be null or empty.");
                }
                var url = _fileConfig.BaseUrlAPI + _config.ProductSubCategoryById + subcategoryId;

                // Get the subcategory from the API
                ProductSubCategoryEntity? subCategoryEntity = _httpClient.GetFromJsonAsync<ProductSubCategoryEntity>(url).Result;
                // GetFromJsonAsync already throws on a non-success status, so the empty entity is
                // returned only when the body deserializes to null, for example a literal "null".
                return subCategoryEntity ?? new ProductSubCategoryEntity();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public ProductSubCategoryEntity GetProductSubCategoryByName(string name)
        {
            try
            {
                // Unlike the two-argument overload, an empty name returns null instead of
                // throwing, though whitespace-only names still go through.
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }
                var selectedCompanyId = CommonInfo.SelectedCompanyId;
                // The name is escaped because it becomes part of the path; for example "A&B" is
                // sent as "A%26B".
                var url = _fileConfig.BaseUrlAPI + _config.ProductSubCategoryByName + Uri.EscapeDataString(name);
                // The company id is added through BuildPath, so lookups are scoped to the selected
                // company.
                string requestUrl = url.BuildPath("companyId", selectedCompanyId);
                HttpResponseMessage response = _httpClient.GetAsync(requestUrl).Result;
                if (response.IsSuccessStatusCode)
                {
                    return response.Content.ReadFromJsonAsync<ProductSubCategoryEntity>().Result;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public ProductSubCategoryEntity GetProductSubCategoryByName(string categoryId, string name)
        {
            try
            {
                // The category id is not part of the request; only the name selects the
                // subcategory.
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new ArgumentException("Product subcategory name cannot be null or empty.");
                }

                var url = _fileConfig.BaseUrlAPI + _config.ProductSubCategoryByName + Uri.EscapeDataString(name);

                // Get the subcategory from the API
                ProductSubCategoryEntity? subCategoryEntity = _httpClient.GetFromJsonAsync<ProductSubCategoryEntity>(url).Result;
                return subCategoryEntity ?? new ProductSubCategoryEntity();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int GetTotalProductsCategoryCount(object sortData)
        {
            // sortData must be a SortData; any other object, or null, makes data null and the next
            // statement throws.
            var data = sortData as SortData;
            string selectedCompanyId = Convert.ToString(_mapper.GetSelectedCompanyId());
            string url = $"{_fileConfig.BaseUrlAPI}" +
                $"{_config.GetTotalProductSubsCategoryCount}" +
                $"?searchText={Uri.EscapeDataString(data.SearchText ?? string.Empty)}&companyId={selectedCompanyId}";

            HttpResponseMessage response = _httpClient.GetAsync(url).Result;
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadFromJsonAsync<int>().Result;
            }
            else
            {
                // Any non-success status reports zero rows, which a pager would show as an empty
                // list.
                return 0;
            }
        }
        public List<ProductSubCategoryEntity> ListProductCategoriesByCategoryId(string categoryId, int startingIndex, int numberOfRecords, object sortData)
        {
            // Requests every row from index 0 up to int.MaxValue for the given category, whatever
            // index and count are passed in.
            return ListProductSubCategories(0, int.MaxValue, sortData, categoryId);
        }

        public List<ProductSubCategoryEntity> ListProductSubCategories()
        {
            try
            {
                var url = _fileConfig.BaseUrlAPI + _config.ListProductSubCategories;

                // Fetch the list of product subcategories
                var subcategories = _httpClient.GetFromJsonAsync<List<ProductSubCategoryEntity>>(url).Result;
                // Not company-scoped and not paged; a null body becomes an empty list.
                return subcategories ?? new List<ProductSubCategoryEntity>();
            }
            catch (Exception)
            {
                throw;
            }
        }
        public List<ProductSubCategoryEntity> ListProductSubCategories(string searchText)
        {
            // Example: "bolt" becomes a SortData sorted by Name ascending with search text "bolt",
            // fetching all rows from index 0 with no category filter.
            return ListProductSubCategories(0, int.MaxValue, new SortData("Name", ListSortDirection.Ascending, searchText), null);
        }

        public List<ProductSubCategoryEntity> ListProductSubCategories(int startingIndex, int numberOfRecords, object sortData, string? categoryId = null)
        {
            SortData data = sortData as SortData;
            string selectedCompanyId = Convert.ToString(_mapper.GetSelectedCompanyId());
            string uri = _fileConfig.BaseUrlAPI + _config.ListProductSubCategories;
            // Paging, category and company go in the query string, while the search text travels
            // in the POST body below.
            string requestUrl = uri.BuildPath("startingIndex", startingIndex)
                .BuildPath("numberOfRecords", numberOfRecords)
                .BuildPath("categoryId", categoryId)
                .BuildPath("companyId", selectedCompanyId);
            SortDataAPI pagingData = new SortDataAPI()
            {
                SearchText = data.SearchText,
                CompanyId = selectedCompanyId
            };
            // A POST is used so the search text is sent as a JSON body rather than in the URL.
            HttpResponseMessage response = _httpClient.PostAsJsonAsync(requestUrl, pagingData).Result;
            if (response.IsSuccessStatusCode)
            {
                List<ProductSubCategoryEntity> resultdata = new List<ProductSubCategoryEntity>();
                List<ProductSubCategoryPost>? responsedata = response.Content.ReadFromJsonAsync<List<ProductSubCategoryPost>>().Result;
                // Each DTO is mapped into an entity in the order returned, so the server's sort
                // order is preserved.
                for (int i = 0; i < responsedata.Count; i++)
                {
                    resultdata.Add(_mapper.Map<ProductSubCategoryEntity>(responsedata[i]));
                }
                return resultdata;
            }
            else
            {
                // A non-success status returns null here, unlike the parameterless overload, so
                // callers must check for null.
                return null;
            }
        }

        public bool ModifyProductSubCategory(ProductSubCategoryEntity subcategoryEntity)
        {
            try
            {
                // Map the ProductSubCategoryEntity to ProductSubCategoryPost
                var subCategoryPost = _mapper.Map<ProductSubCategoryEntity, ProductSubCategoryPost>(subcategoryEntity);
                var url = _fileConfig.BaseUrlAPI + _config.ModifyProductSubCategory;

                // Send the modified product subcategory details to the API for updating
                var response = _httpClient.PutAsJsonAsync(url, subCategoryPost).Result;
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool NewProductSubCategory(ProductSubCategoryEntity subcategoryEntity)
        {
            try
            {
                var subCategoryPost = _mapper.Map<ProductSubCategoryEntity, ProductSubCategoryPost>(subcategoryEntity);
                var url = _fileConfig.BaseUrlAPI + _config.AddProductSubCategory;
                // Set after mapping so the selected company always overrides whatever company the
                // mapped entity carried.
                subCategoryPost.CompanyId = CommonInfo.SelectedCompanyId;
                // Send the new product subcategory details to the API for creation
                var response = _httpClient.PostAsJsonAsync(url, subCategoryPost).Result;
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
