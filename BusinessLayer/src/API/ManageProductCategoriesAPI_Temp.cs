/*
 * Implements IManageProductCategory with no working behaviour: the constructor ignores the service
 * provider it receives, and every member throws NotImplementedException except GetCategoryByName.
 */
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using EntityLayer.TableEntity;
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using UnitOfWorkDemo.Core.Models;


namespace BusinessLayer.API
{
    public class ManageProductCategoriesAPI_Temp : IManageProductCategory
    {
      
        /// <summary>
        /// The provider argument is neither stored nor used, so building this type needs nothing
        /// beyond an IServiceProvider.
        /// </summary>
        public ManageProductCategoriesAPI_Temp(IServiceProvider serviceProvider)
        {
            
        }


        public bool DeleteProductCategory(ProductCategoryEntity category)
        {
            throw new NotImplementedException();
        }

        public ProductCategoryEntity GetCategoryById(string categoryId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Always returns null without any lookup, the same value
        /// ManageProductCategoriesAPI.GetCategoryByName gives for an empty name or a failed
        /// request.
        /// </summary>
        public ProductCategoryEntity GetCategoryByName(string categoryName)
        {
            return null;
        }

        public int GetTotalProductsCategoryCount(object sortData)
        {
            throw new NotImplementedException();
        }

        public List<ProductCategoryEntity> ListProductCategories()
        {
            throw new NotImplementedException();
        }

        public List<ProductCategoryEntity> ListProductCategories(string searchText)
        {
            throw new NotImplementedException();
        }

        public List<ProductCategoryEntity> ListProductCategories(int startingIndex, int numberOfRecords, object sortData)
        {
            throw new NotImplementedException();
        }

        public bool ModifyProductCategory(ProductCategoryEntity category)
        {
            throw new NotImplementedException();
        }

        public bool NewProductCategory(ProductCategoryEntity category)
        {
            throw new NotImplementedException();
        }
    }
}
