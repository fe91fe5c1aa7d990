/*
 * Serves product-category lookups, searches, paging, counts and saves for the company returned by
 * CommonFuncDI.GetSelectedCompanyId, passing filter lambdas to ProductCategoryProvider. Every
 * company-scoped query keeps rows whose CompanyId equals that id or is null or empty, so shared
 * categories show for each company. Names and search text are lowered on both sides, so matching
 * ignores case. Adding a category first checks for a name clash through GetCategoryByName, then
 * stamps company, update flag, time, user and, for unsaved rows, a Guid before Add.
 */
using CommonLib;
using DataLayer;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using BusinessLayer.Interface;
namespace BusinessLayer
{
    public class ManageProductsCategories : IManageProductCategory
    {
        /// <summary>
        /// Returns the categories of every company, with no company filter, unlike the other
        /// lookups.
        /// </summary>
        public List<ProductCategoryEntity> ListProductCategories()
        {          
            return ProductCategoryProvider.List(p => true);
        }
        public ProductCategoryEntity GetCategoryById(string categoryId)
        {
            CommonFuncDI cf = new CommonFuncDI();
            string companyId = Convert.ToString(cf.GetSelectedCompanyId());
            // FirstOrDefault gives null when no visible category has this Id.
            return ProductCategoryProvider.List(p => p.Id == categoryId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))).FirstOrDefault();
        }
        public ProductCategoryEntity GetCategoryByName(string categoryName)
        {
            // A null name returns null at once, before the lowered comparison would dereference
            // it.
            if (categoryName == null)
                return null;
            CommonFuncDI cf = new CommonFuncDI();
            string companyId = Convert.ToString(cf.GetSelectedCompanyId());
            return ProductCategoryProvider.List(p => p.Category.ToLower() == categoryName.ToLower() && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))).FirstOrDefault();
        }
        public List<ProductCategoryEntity> ListProductCategories(string searchText)
        {
            CommonFuncDI CommFunc = new CommonFuncDI();
            string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            // A null searchText throws here, and an empty one matches every visible category
            // because Contains("") is true.
            searchText = searchText.ToLower();
            return ProductCategoryProvider.List(p => p.Category.ToLower().Contains(searchText) && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
        }
        public int GetTotalProductsCategoryCount(object sortData)
        {
            // A null sortData or SearchText gives "", and the explicit cast throws
            // InvalidCastException if sortData is some other non-null type.
            string searchText = ((PagingControlProject.SortData)sortData)?.SearchText?.ToLower() ?? "";
            CommonFuncDI CommFunc = new CommonFuncDI();
            string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            // Like the paged list, this count covers only the selected company and shared rows.
            return ProductCategoryProvider.GetTotalProductsCategoryCount(p => p.Category.ToLower().Contains(searchText) && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)), sortData);
        }
        public List<ProductCategoryEntity> ListProductCategories(int startingIndex, int numberOfRecords, object sortData)
        {
            CommonFuncDI CommFunc = new CommonFuncDI();
            string companyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            string searchText = "";
            // With null sortData or a null SearchText, searchText falls back to "".
            searchText = ((PagingControlProject.SortData)sortData)?.SearchText?.ToLower() ?? "";          
            // The provider does the paging and sorting from startingIndex, numberOfRecords and
            // sortData, using the same company and search filter as GetTotalProductsCategoryCount.
            return ProductCategoryProvider.List(p => p.Category.ToLower().Contains(searchText) && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)) && p.Category.ToLower().Contains(searchText), startingIndex, numberOfRecords, sortData);
        }
        public bool NewProductCategory(ProductCategoryEntity category)
        {
            CommonFuncDI CommFunc = new CommonFuncDI();
            var companyId = CommFunc.GetSelectedCompanyId();
            bool everyCompanyHasSeparateCustomerList = CommonBusniess.IsEveryCompanyHasSeparateCustomers();
            // A category with the same name, ignoring case, in the selected company or shared,
            // blocks the insert and returns false.
            var categoryResult = GetCategoryByName(category.Category);
            if (categoryResult != null)
                return false;
            UpdateCommonProperties(category);
            return ProductCategoryProvider.Add(category);
        }
        /// <summary>
        /// LastUpdatedBy falls back to the machine name when no user id is logged in.
        /// </summary>
        private void UpdateCommonProperties(ProductCategoryEntity categoryEntity)
        {
            CommonFuncDI CommFunc = new CommonFuncDI();
            categoryEntity.CompanyId = Convert.ToString(CommFunc.GetSelectedCompanyId());
            categoryEntity.IsUpdated = true;
            categoryEntity.LastUpdatedTime = DateTime.Now;
            categoryEntity.LastUpdatedBy = Common.CommonInfo.LoggedInUserId == null ? Common.CommonInfo.MachineName : Common.CommonInfo.LoggedInUserId;
            // An Id of "0", null or empty marks an unsaved row, so only those rows get a fresh
            // Guid and saved rows keep theirs.
            if (categoryEntity.Id == "0" || string.IsNullOrEmpty(categoryEntity.Id))
                categoryEntity.Guid = System.Guid.NewGuid();
        }
        public bool DeleteProductCategory(ProductCategoryEntity category)
        {
            return ProductCategoryProvider.Remove(category);
        }
        public bool ModifyProductCategory(ProductCategoryEntity category)
        {
            // Saves the entity as given, with no duplicate-name check and no audit stamping.
            return ProductCategoryProvider.Modify(category);
        }
    }
}
