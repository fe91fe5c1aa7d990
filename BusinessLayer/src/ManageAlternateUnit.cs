/*
 * Static operations on alternate units that query or write through AlternateUnitProvider using
 * lambda filters. Most lookups are scoped to the currently selected company, read from a new
 * CommonFuncDI on each call, and also see shared records whose CompanyId is empty.
 * NewAlternateUnit rejects a name already used under the same parent unit. Both it and
 * ModifyAlternateUnit stamp the company, update time, user and, for new records, a Guid through
 * UpdateCommonProperties before writing.
 */
using System.Linq;
using System.Collections.Generic;
using DataLayer;
using EntityLayer;
using PagingControlProject;
using System.Linq.Expressions;
using System;
using CommonLib;
using Common;
using EntityLayer.TableEntity;

namespace BusinessLayer
{
    public class ManageAlternateUnit
    {

        public static List<AlternateUnitEntity> ListAlternateUnit()
        {
            // No filter is applied: units of every company are returned.
            return DataLayer.AlternateUnitProvider.List(p => true);
        }

        public static AlternateUnitEntity GetAlternateUnitByName(string name)
        {
            // A null or empty name returns null without querying the provider.
            if (string.IsNullOrEmpty(name))
                return null;
            
            ICommonFuncDI _commonFunc = new CommonFuncDI();
            string companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            // Both sides are lowercased, so "KG" matches "kg". Units with an empty CompanyId are
            // visible to every company, and if several match, the first one is returned.
            return DataLayer.AlternateUnitProvider.List(p => p.Name.ToLower() == name.ToLower() && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))).FirstOrDefault();
        }

        public static AlternateUnitEntity GetAlternateUnitByName(string parnetUnit, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            ICommonFuncDI _commonFunc = new CommonFuncDI();
            string companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            // The same name under a different parent unit does not match; NewAlternateUnit relies
            // on this for its duplicate check.
            return DataLayer.AlternateUnitProvider.List(p => p.Name.ToLower() == name.ToLower() && p.ParentUnitId==parnetUnit && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))).FirstOrDefault();
        }

        public static AlternateUnitEntity GetAlternateUnitById(string alternateUnitId)
        {
            ICommonFuncDI _commonFunc = new CommonFuncDI();
            string companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            return DataLayer.AlternateUnitProvider.List(p => p.Id == alternateUnitId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId))).FirstOrDefault();
        }            

        public static List<AlternateUnitEntity> ListAlternateUnit(string searchText)
        {
            ICommonFuncDI _commonFunc = new CommonFuncDI();
            string companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            // A null searchText throws here. The filter that follows matches names only, across
            // every company.
            searchText = searchText.ToLower();
            return AlternateUnitProvider.List(p => p.Name.ToLower().Contains(searchText));           
        }

        public static List<AlternateUnitEntity> ListAlternateUnitByParentUnit( string parentUnitId, int startingIndex, int numberOfRecords,object sortData)
        {
            ICommonFuncDI _commonFunc = new CommonFuncDI();
            string companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());
            string searchText = string.Empty;
            // Without sort data the search text stays empty, and Contains("") is true for every
            // name. A non-null object that is not a SortData makes the cast throw
            // InvalidCastException.
            if (sortData!=null)
            {
                searchText= ((SortData)sortData).SearchText != null ? ((SortData)sortData).SearchText.ToLower() : string.Empty;
            }


            return DataLayer.AlternateUnitProvider.List(p => p.ParentUnitId==parentUnitId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)) && p.Name.ToLower().Contains(searchText), startingIndex, numberOfRecords, sortData);
        }

        /// <summary>
        /// Counts the alternate units whose name holds the search text, of every parent unit.
        /// </summary>
        public static int GetTotalAlternateUnitCount(object sortData)
        {
            // A null sortData or a null SearchText both become "", so every unit is counted. No
            // company filter is applied.
            string searchText = ((SortData)sortData)?.SearchText?.ToLower() ?? "";
            return AlternateUnitProvider.List(p => p.Name.ToLower().Contains(searchText)).Count;
        }

        public static List<AlternateUnitEntity> ListAlternateUnit(int startingIndex, int numberOfRecords, object sortData, string parentUnitId =null)
        {
            ICommonFuncDI _commonFunc = new CommonFuncDI();
            string companyId = Convert.ToString(_commonFunc.GetSelectedCompanyId());

            string searchText = ((SortData)sortData)?.SearchText?.ToLower() ?? "";
            // A null parentUnitId lets any parent through. The company test is an exact match, so
            // shared units with an empty CompanyId are left out of this list, unlike the lookups
            // above.
            return AlternateUnitProvider.List(p => p.Name.ToLower().Contains(searchText) && (parentUnitId==null || p.ParentUnitId == parentUnitId) && (p.CompanyId == companyId ), startingIndex, numberOfRecords, sortData);
        }

        public static bool NewAlternateUnit(AlternateUnitEntity alternateUnitEntity)
        {
            // A unit whose name already exists under the same parent, for this company or as a
            // shared unit, is refused with false and nothing is written.
            if (GetAlternateUnitByName(alternateUnitEntity.ParentUnitId, alternateUnitEntity.Name)!= null)
                return false;

            UpdateCommonProperties(alternateUnitEntity);
            return DataLayer.AlternateUnitProvider.Add(alternateUnitEntity);
        }

        static void UpdateCommonProperties(AlternateUnitEntity alternateUnitEntity)
        {
            ICommonFuncDI _commonFunc = new CommonFuncDI();
            // CompanyId is always overwritten with the selected company, so a modified record
            // takes on the current company. LastUpdatedBy falls back to the machine name when no
            // user is logged in.
            alternateUnitEntity.CompanyId = Convert.ToString( _commonFunc.GetSelectedCompanyId());

            alternateUnitEntity.IsUpdated = true;
            alternateUnitEntity.LastUpdatedTime = DateTime.Now;
            alternateUnitEntity.LastUpdatedBy = CommonInfo.LoggedInUserId == null ? CommonInfo.MachineName : CommonInfo.LoggedInUserId;
            // by default their will be no GUID,
            // GUID gets created only when new category is added (or user is added). not when category is updated. 
            if (alternateUnitEntity.Id == "0" || String.IsNullOrEmpty(alternateUnitEntity.Id))
            {
                alternateUnitEntity.Guid = Guid.NewGuid();
            }
        }

        public static bool DeleteAlternateUnit(AlternateUnitEntity alternateUnit)
        {
            // Removal is passed straight to the provider, without a company check.
            return DataLayer.AlternateUnitProvider.Remove(alternateUnit);
        }

        public static bool ModifyAlternateUnit(AlternateUnitEntity alternateUnitEntity)
        {
            // No duplicate-name check is made here, so a rename onto a name already in use is not
            // refused at this layer.
            UpdateCommonProperties(alternateUnitEntity);
            return DataLayer.AlternateUnitProvider.Modify(alternateUnitEntity);
        }
    }
}
