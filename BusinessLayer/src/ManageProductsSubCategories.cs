/*
 * Handles product sub-categories through ProductSubCategoryProvider, scoped to the selected
 * company in the same way as categories, with an extra filter on the parent CategoryId. Lookups
 * keep rows of the selected company plus shared rows with an empty CompanyId, and compare names
 * after lowering both sides. Paged lists read the search text, and possibly the category, from a
 * PagingControlProject.SortData passed as object, while the provider applies start, count and
 * sort. A new sub-category is rejected when its name already exists under the same category. Both
 * adds and modifies stamp owner and audit fields through UpdateCommonProperties.
 */
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusinessLayer
{
    public class ManageProductsSubCategories : IManageProductsSubCategories
    {
        public List<ProductSubCategoryEntity> ListProductSubCategories()
        {
            // Returns the sub-categories of every company and category, with no filter.
            return ProductSubCategoryProvider.List(p => true);
        }

        public ProductSubCategoryEntity GetProductSubCategoryByName(string name)
        {
            // A null or empty name returns null, so an empty name never matches a row.
            if (string.IsNullOrEmpty(name))
                return null;
            CommonFuncDI CommFunc = new CommonFuncDI();
            string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            return ProductSubCategoryProvider.List(p => p.Name.ToLower() == name.ToLower() && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))).FirstOrDefault();
        }
        /// <summary>
        /// This form narrows the name match to one parent category, so the same name under two
        /// categories is found as two separate rows.
        /// </summary>
        public ProductSubCategoryEntity GetProductSubCategoryByName(string categoryId, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            CommonFuncDI CommFunc = new CommonFuncDI();
            string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            return ProductSubCategoryProvider.List(p => p.Name.ToLower() == name.ToLower() && p.CategoryId == categoryId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))).FirstOrDefault();
        }

        public ProductSubCategoryEntity GetProductSubCategoryById(string subcategoryId)
        {
            CommonFuncDI CommFunc = new CommonFuncDI();
            string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            // Gives null when the Id is absent or belongs to another company.
            return ProductSubCategoryProvider.List(p => p.Id == subcategoryId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))).FirstOrDefault();
        }
        public List<ProductSubCategoryEntity> ListProductSubCategories(string searchText)
        {
            CommonFuncDI CommFunc = new CommonFuncDI();
            string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            // A null searchText throws. Shared rows with an empty CompanyId are included.
            searchText = searchText.ToLower();
            return ProductSubCategoryProvider.List(p => p.Name.ToLower().Contains(searchText) && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
        }
        public List<ProductSubCategoryEntity> ListProductCategoriesByCategoryId(string categoryId, int startingIndex, int numberOfRecords, object sortData)
        {
            CommonFuncDI CommFunc = new CommonFuncDI();
            string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            // A null sortData leaves searchText empty, which matches every name under the
            // category.
            string searchText = string.Empty;
            if (sortData != null)
                searchText = ((PagingControlProject.SortData)sortData).SearchText != null ? ((PagingControlProject.SortData)sortData).SearchText.ToLower() : string.Empty;
            return ProductSubCategoryProvider.List(p => p.CategoryId == categoryId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)) && p.Name.ToLower().Contains(searchText), startingIndex, numberOfRecords, sortData);
        }
        public int GetTotalProductsCategoryCount(object sortData)
        {
            // Null sortData or SearchText gives "". Unlike the list methods, the filter tests only
            // the name and not CompanyId.
            string searchText = ((PagingControlProject.SortData)sortData)?.SearchText?.ToLower() ?? "";
            // Counts the sub-categories whose name holds the search text, of every category.
            return ProductSubCategoryProvider.List(p => p.Name.ToLower().Contains(searchText)).Count;
        }
        public List<ProductSubCategoryEntity> ListProductSubCategories(int startingIndex, int numberOfRecords, object sortData, string categoryId = null)
        {
            CommonFuncDI CommFunc = new CommonFuncDI();
            string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            // An explicit categoryId wins over SortData.CategoryId. If both are null, the category
            // test is skipped and every category is listed; for example, a null argument with
            // SortData.CategoryId "5" lists only the sub-categories of "5".
            if (categoryId == null && sortData != null)
                categoryId = ((PagingControlProject.SortData)sortData).CategoryId;
            // With null sortData or a null SearchText, searchText falls back to "".
            string searchText = ((PagingControlProject.SortData)sortData)?.SearchText?.ToLower() ?? "";
            // Shared rows with an empty CompanyId are included, as in the other lookups.
            return ProductSubCategoryProvider.List(p => (p.Name.ToLower().Contains(searchText) && (categoryId == null || p.CategoryId == categoryId) && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))), startingIndex, numberOfRecords, sortData);
        }
        public bool NewProductSubCategory(ProductSubCategoryEntity subcategoryEntity)
        {
            // The duplicate check is per parent category, so the same name is allowed under a
            // different CategoryId.
            var subcategoryResult = GetProductSubCategoryByName(subcategoryEntity.CategoryId, subcategoryEntity.Name);
            if (subcategoryResult != null)
                return false;          
            UpdateCommonProperties(subcategoryEntity);
            return ProductSubCategoryProvider.Add(subcategoryEntity);
        }
        /// <summary>
        /// Sets CompanyId to the selected company, marks the row updated, records the current time
        /// and the user, or the machine name when no user is logged in.
        /// </summary>
        private void UpdateCommonProperties(ProductSubCategoryEntity subcategoryEntity)
        {
            CommonFuncDI CommFunc = new CommonFuncDI();
            subcategoryEntity.CompanyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            subcategoryEntity.IsUpdated = true;
            subcategoryEntity.LastUpdatedTime = DateTime.Now;
            subcategoryEntity.LastUpdatedBy = Common.CommonInfo.LoggedInUserId == null ? Common.CommonInfo.MachineName : Common.CommonInfo.LoggedInUserId;
            // Only rows with an Id of "0", null or empty get a new Guid, so a modify keeps the
            // existing Guid.
            if (subcategoryEntity.Id == "0" || string.IsNullOrEmpty(subcategoryEntity.Id))
                subcategoryEntity.Guid = System.Guid.NewGuid();
        }
        public bool DeleteProductSubCategory(ProductSubCategoryEntity subcategory)
        {
            // Removes the entity as given, with no company check.
            return ProductSubCategoryProvider.Remove(subcategory);
        }
        public bool ModifyProductSubCategory(ProductSubCategoryEntity subcategoryEntity)
        {
            // Modify also reassigns the row to the currently selected company; a shared row stays
            // shared.
            var companyId = subcategoryEntity.CompanyId;
            // This refreshes IsUpdated, time and user on every modify. For example, with company
            // "3" selected, a row of company "2" is saved as "3", while a row with CompanyId "" is
            // saved back with "".
            UpdateCommonProperties(subcategoryEntity);
            if (string.IsNullOrEmpty(companyId))
                subcategoryEntity.CompanyId = companyId;
            return ProductSubCategoryProvider.Modify(subcategoryEntity);
        }
    }
}
