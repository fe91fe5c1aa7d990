/*
 * Static queries and writes for barcodes through BarcodeProvider. Most queries check the
 * IsEveryCompanyHasSeparateCustomers setting on each call. When it is true, which is the default,
 * results are limited to the selected company plus shared rows with an empty CompanyId; when it is
 * false, every company's rows are returned. The paged list also builds an ordering delegate from
 * the SortData column name and hands it to the provider with the paging arguments. NewBarcode
 * stamps company and audit fields before adding; ModifyBarcode does not.
 */
using System.Linq;
using System.Collections.Generic;
using DataLayer;
using EntityLayer;
using PagingControlProject;
using System.Linq.Expressions;
using System;
using System.Reflection;
using CommonLib;
using Common;
using EntityLayer.TableEntity;

namespace BusinessLayer
{
    public class ManageBarcodes
    {
        #region Public Methods

        public static List<BarcodeEntity> ListBarcodes()
        {
            ICommonFuncDI _commonFunc = new CommonFuncDI();
            string companyId = _commonFunc.GetSelectedCompanyId();
            bool isEveryCompanyHasSeparateCustomers = CommonBusniess.IsEveryCompanyHasSeparateCustomers();
            // Every barcode is returned, whatever the company setting.
            return DataLayer.BarcodeProvider.List(p => true );
        }
        public static int ListBarcodesCount()
        {
            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {
                return DataLayer.BarcodeProvider.ListCount(p => true );
            }
            else
            {
                ICommonFuncDI _commonFunc = new CommonFuncDI();
                string companyId = _commonFunc.GetSelectedCompanyId();
                // The company test matches the selected company or a shared row with an empty
                // CompanyId.
                return DataLayer.BarcodeProvider.ListCount(p => true  && (p.CompanyId == companyId.ToString() || string.IsNullOrEmpty(p.CompanyId)));
            }
        }


        public static List<BarcodeEntity> ListBarcodes(string searchText)
        {
            // A null search becomes "", which Contains treats as matching every name.
            if (searchText == null)
            {
                searchText = "";
            }
            searchText = searchText.ToLower();

            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {
                return DataLayer.BarcodeProvider.List(p => p.Name.ToLower().Contains(searchText ));
            }
            else
            {
                ICommonFuncDI _commonFunc = new CommonFuncDI();
                string companyId = _commonFunc.GetSelectedCompanyId();
                return DataLayer.BarcodeProvider.List(p => (p.CompanyId == companyId.ToString() || string.IsNullOrEmpty(p.CompanyId)) && p.Name.ToLower().Contains(searchText ));
            }

        }

        public static List<BarcodeEntity> ListBarcodes(string searchText, int startingIndex, int numberOfRecords, object sortData)
        {
            if (searchText == null)
            {
                searchText = "";
            }

            bool isEveryCompanyHasSeparateCustomers = CommonBusniess.IsEveryCompanyHasSeparateCustomers();

            // This is built before the company branch, so sortData must be a non-null SortData on
            // every path.
            var orderExpression = GetOrderExpression(sortData);

            searchText = searchText.ToLower();

            if (!isEveryCompanyHasSeparateCustomers)
            {
                return DataLayer.BarcodeProvider.List(p => p.Name.ToLower().Contains(searchText ), orderExpression, startingIndex, numberOfRecords, sortData);
            }
            else
            {
                ICommonFuncDI _commonFunc = new CommonFuncDI();
                string companyId = _commonFunc.GetSelectedCompanyId();
                return DataLayer.BarcodeProvider.List(p => (p.CompanyId == companyId.ToString() || string.IsNullOrEmpty(p.CompanyId)) && p.Name.ToLower().Contains(searchText ), orderExpression, startingIndex, numberOfRecords, sortData);
            }

        }

        private static Func<BarcodeEntity, DateTime?> GetOrderExpression(object sortData)
        {
            SortData _sortData = (SortData)sortData;
            // A null sortData throws NullReferenceException here.
            PropertyInfo propertyInfo = typeof(BarcodeEntity).GetProperty(_sortData.ColumnName);

            ParameterExpression e = Expression.Parameter(typeof(BarcodeEntity), "u");

            // Builds u => u.<ColumnName> and compiles it. The column must name a property of type
            // DateTime?; an unknown name or any other property type makes the expression building
            // throw ArgumentException.
            var orderExpression = Expression.Lambda<Func<BarcodeEntity, DateTime?>>(Expression.Property(e, _sortData.ColumnName), e).Compile();

            return orderExpression;
        }

        public static List<BarcodeEntity> GetCustomer(string id)
        {
            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {
                // Returns a list that is empty when no barcode has this id. GetParty runs the same
                // query.
                return DataLayer.BarcodeProvider.List(p => p.Id == id);
            }
            else
            {
                ICommonFuncDI _commonFunc = new CommonFuncDI();
                string companyId = _commonFunc.GetSelectedCompanyId();
                return DataLayer.BarcodeProvider.List(p => p.Id == id && (p.CompanyId == companyId.ToString() || string.IsNullOrEmpty(p.CompanyId)));
            }
        }

        public static List<BarcodeEntity> GetParty(string id)
        {
            if (!CommonBusniess.IsEveryCompanyHasSeparateCustomers())
            {
                return DataLayer.BarcodeProvider.List(p => p.Id == id);
            }
            else
            {
                ICommonFuncDI _commonFunc = new CommonFuncDI();
                string companyId = _commonFunc.GetSelectedCompanyId();
                return DataLayer.BarcodeProvider.List(p => p.Id == id && (p.CompanyId == companyId.ToString() || string.IsNullOrEmpty(p.CompanyId)));
            }
        }

        /// <summary>
        /// No duplicate check is made; the barcode is stamped and added.
        /// </summary>
        public static bool NewBarcode(BarcodeEntity partner)
        {
            UpdateCommonProperties(partner);
            return DataLayer.BarcodeProvider.Add(partner);
        }

        static void UpdateCommonProperties(BarcodeEntity partner)
        {
            ICommonFuncDI _commonFunc = new CommonFuncDI();
            partner.CompanyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            partner.IsUpdated = true;
            partner.LastUpdatedTime = DateTime.Now;
            partner.LastUpdatedBy = CommonInfo.LoggedInUserId == null ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;
            // by default their will be no GUID,
            // GUID gets created only when new category is added (or user is added). not when category is updated. 
            if (partner.Id == "0" || String.IsNullOrEmpty(partner.Id))
            {
                partner.Guid = Guid.NewGuid();
            }
        }

        public static bool DeleteAllBarcode()
        {
            var isEveryCompanyHasSeparateCustomers = CommonBusniess.IsEveryCompanyHasSeparateCustomers();
            // Every barcode is removed through RemoveAll, with no company argument, whatever the
            // setting.
            return (DataLayer.BarcodeProvider.RemoveAll());
        }

        public static bool ModifyBarcode(BarcodeEntity partner)
        {
            // The entity is passed on as given; its company, IsUpdated and last-updated fields are
            // not stamped.
            return DataLayer.BarcodeProvider.Modify(partner);
        }
        #endregion
    }
}
