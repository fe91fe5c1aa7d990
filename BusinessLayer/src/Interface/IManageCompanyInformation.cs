/*
 * Declares company-information management: paged and searched listing, a key/value list, lookup by
 * id or name, and create, modify and delete. It also has a settable IsCompanyExist flag and
 * SetCommonInfoValues, which takes a selected company id and returns nothing.
 */
using System.Collections.Generic;
using CommonLib;
using EntityLayer;
using Aldavel.Model;

namespace BusinessLayer.Interface
{
    public interface IManageCompanyInformation
    {
        void SetCommonInfoValues(string selectedCompanyId);
        List<CompanyInformationEntity> ListCompanies(int startingIndex, int numberOfRecords, string searchText="");
        List<CustomList<string, string>> ListCompaniesCustomList();
        CompanyInformationEntity GetCompanyById(string companyId);
        CompanyInformationEntity GetCompany(string companyName);
        /// <summary>
        /// An int followed by a string binds here, as in ListCompanies(0, "x"), while
        /// ListCompanies(0, 10) binds to the three-parameter overload above.
        /// </summary>
        List<CompanyInformationEntity> ListCompanies(int startingIndex, string searchText);       
        bool NewCompany(CompanyInformationEntity partner);
        bool DeleteCompany(CompanyInformationEntity partner);
        bool ModifyCompany(CompanyInformationEntity partner);
        bool NewItem(CompanyInformationEntity partner);

        bool IsCompanyExist { get; set; }
    }
}
