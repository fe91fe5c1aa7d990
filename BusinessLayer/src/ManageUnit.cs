/*
 * Reads and writes units through UnitProvider. Most lookups are scoped to the company that
 * CommonFuncDI reports as selected, and units with a null or empty CompanyId count as shared and
 * match every company. NewUnit checks for a duplicate name with GetUnitByName before it saves.
 * NewUnit and ModifyUnit both call UpdateCommonProperties first, which stamps the company, the
 * audit fields and a Guid. Name matching lowercases both sides, so it ignores case.
 */
using System.Collections.Generic;
using DataLayer;
using EntityLayer.TableEntity;
using PagingControlProject;
using CommonLib;
using System;
using Common;
using System.Linq;

namespace BusinessLayer
{
    public class ManageUnit
    {
        public static List<UnitEntity> ListUnit()
        {
            // Has no company filter, so it returns units from every company.
            List<UnitEntity> getList = UnitProvider.List(p => true);
            return getList;
        }

        public static UnitEntity GetUnitByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            ICommonFuncDI commonFun = new CommonFuncDI();
            string companyId = Convert.ToString(commonFun.GetSelectedCompanyId());

            // Matches on the whole name, ignoring case. For example, "KG" finds a stored "kg" that
            // belongs to the selected company or is shared.
            var unit = UnitProvider.List(p => p.Name.ToLower() == name.ToLower()
                && (p.CompanyId == companyId || p.CompanyId == null || p.CompanyId == string.Empty)).FirstOrDefault();
            return unit;
        }

        /// <summary>
        /// Also requires Id to equal unitId, so this finds a unit by its own Id and name.
        /// </summary>
        public static UnitEntity GetUnitByName(string unitId, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            ICommonFuncDI commonFun = new CommonFuncDI();
            string companyId = Convert.ToString(commonFun.GetSelectedCompanyId());

            // Matches only when both the Id and the name agree, so an existing Id under a
            // different name returns null.
            var unit = UnitProvider.List(p => p.Name.ToLower() == name.ToLower() && p.Id == unitId
                && (p.CompanyId == companyId || p.CompanyId == null || p.CompanyId == string.Empty)).FirstOrDefault();
            return unit;
        }


        public static UnitEntity GetUnitById(string unitId)
        {
            ICommonFuncDI commonFun = new CommonFuncDI();
            string companyId = Convert.ToString(commonFun.GetSelectedCompanyId());

            var unit = UnitProvider.List(p => p.Id == unitId
                   && (p.CompanyId == companyId || p.CompanyId == null || p.CompanyId == string.Empty)).FirstOrDefault();
            return unit;
        }

        /// <summary>
        /// Filters by name within the selected company, shared units included; a null searchText
        /// throws on ToLower.
        /// </summary>
        public static List<UnitEntity> ListUnit(string searchText)
        {
            ICommonFuncDI commonFun = new CommonFuncDI();
            string companyId = Convert.ToString(commonFun.GetSelectedCompanyId());

            searchText = searchText.ToLower();
            // Contains with an empty searchText is true for every name, so "" lists all units the
            // company can see.
            List<UnitEntity> getList = UnitProvider.List(p => p.Name.ToLower().Contains(searchText)
                   && (p.CompanyId == companyId || p.CompanyId == null || p.CompanyId == string.Empty));
            return getList;
        }

        public static List<UnitEntity> ListUnitByParentUnit(string parentUnitId, int startingIndex, int numberOfRecords, object sortData)
        {
            ICommonFuncDI commonFun = new CommonFuncDI();
            string companyId = Convert.ToString(commonFun.GetSelectedCompanyId());

            string searchText = string.Empty;
            if (sortData != null)
            {
                // The hard cast throws InvalidCastException when sortData is not a SortData.
                var sortDataCast = (SortData)sortData;
                searchText = sortDataCast.SearchText == null ? string.Empty : sortDataCast.SearchText.ToLower();
            }
            // Matches units whose own Id equals parentUnitId, then narrows them by name text.
            // Paging and sorting are passed through to the provider.
            List<UnitEntity> getList = UnitProvider.List(p => p.Id == parentUnitId && (p.CompanyId == companyId || p.CompanyId == null || p.CompanyId == string.Empty)
            && p.Name.ToLower().Contains(searchText), startingIndex, numberOfRecords, sortData);

            return getList;
        }

        /// <summary>
        /// Counts the units whose name holds the search text from SortData.
        /// </summary>
        public static int GetTotalUnitCount(object sortData)
        {
            SortData sortDataCast = (SortData)sortData;
            string searchText = sortDataCast?.SearchText?.ToLower() ?? "";

            // Has no company filter, so the count can include units that the company-scoped list
            // methods leave out.
            return UnitProvider.List(p => p.Name.ToLower().Contains(searchText)).Count;
        }

        public static List<UnitEntity> ListUnit(int startingIndex, int numberOfRecords, object sortData, string parentUnitId = null)
        {
            ICommonFuncDI commonFun = new CommonFuncDI();
            string companyId = Convert.ToString(commonFun.GetSelectedCompanyId());
            SortData sortDataCast = (SortData)sortData;
            string searchText = sortDataCast?.SearchText?.ToLower() ?? "";
            // This method requires an exact CompanyId match, so shared units with a null or empty
            // CompanyId are left out, unlike in the lookups above. A null parentUnitId turns off
            // the Id filter.
            List<UnitEntity> getList = UnitProvider.List(p => p.Name.ToLower().Contains(searchText)
            && (parentUnitId == null || p.Id == parentUnitId) && companyId == p.CompanyId, startingIndex, numberOfRecords, sortData);


            return getList;
        }

        /// <summary>
        /// Returns false without saving when a unit with the same name already exists for this
        /// company.
        /// </summary>
        public static bool NewUnit(UnitEntity unitEntity)
        {
            // The duplicate check includes shared units and ignores case, so adding "Box" fails
            // when "box" already exists for this company or as a shared unit.
            var existing = GetUnitByName(unitEntity.Name);
            if (existing != null)
                return false;

            UpdateCommonProperties(unitEntity);
            return UnitProvider.Add(unitEntity);
        }

        static void UpdateCommonProperties(UnitEntity unitEntity)
        {
            ICommonFuncDI commonFun = new CommonFuncDI();
            unitEntity.CompanyId = Convert.ToString(commonFun.GetSelectedCompanyId());

            unitEntity.IsUpdated = true;
            unitEntity.LastUpdatedTime = DateTime.Now;
            // When no user is logged in, the machine name is recorded instead.
            unitEntity.LastUpdatedBy = CommonInfo.LoggedInUserId == null ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;

            // A Guid is assigned only when Id is "0" or empty. Units that already have an Id keep
            // their current Guid.
            if (unitEntity.Id == "0" || string.IsNullOrEmpty(unitEntity.Id))
                unitEntity.Guid = System.Guid.NewGuid();
        }

        public static bool DeleteUnit(UnitEntity unit)
        {
            return UnitProvider.Remove(unit);
        }

        public static bool ModifyUnit(UnitEntity unitEntity)
        {
            // The unit is reassigned to the currently selected company before it is saved.
            UpdateCommonProperties(unitEntity);

            return UnitProvider.Modify(unitEntity);
        }
    }
}
