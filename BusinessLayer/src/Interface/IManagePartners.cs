/*
 * Declares partner management for customers and dealers: counts, searches, paged listings, lookups
 * by id or name, birthday and anniversary filters, duplicate checks, and create, modify and
 * delete. Create and modify have overloads that also take images. Paged listings take sortData as
 * a plain object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EntityLayer;

namespace BusinessLayer.Interface
{
    public interface IManagePartners
    {
        List<PartnerEntity> ListPartnersWithSelDateOfBirth(DateTime dateTime);
        List<PartnerEntity> ListPartnersWithSelAnniversary(DateTime dateTime);

        /// <summary>
        /// Returns a single entity rather than a bool, and takes an id alongside the GST number.
        /// </summary>
        PartnerEntity IsDuplicateGSTNumber(string gstNumber,string id);
        int ListPartnersCount();

        List<PartnerEntity> ListPartners(string searchText);
        /// <summary>
        /// This overload and ListPartnersAsync take the same four parameters and return a Task,
        /// while the one-argument ListPartners is synchronous.
        /// </summary>
        Task<List<PartnerEntity>> ListPartners(string searchText, int startingIndex, int numberOfRecords, object sortData);
        Task<List<PartnerEntity>> ListPartnersAsync(string searchText, int startingIndex, int numberOfRecords, object sortData);
        List<PartnerEntity> GetCustomer(string id);
        List<PartnerEntity> GetParty(string id);
        Task<List<PartnerEntity>> GetPartyByIdAsync(string id);
        List<PartnerEntity> GetPartyByName(string partyName);
        Task<List<PartnerEntity>> GetPartyByNameAsync(string partyName);

        List<PartnerEntity> ListCustomers();
        List<PartnerEntity> ListCustomers(string searchText, int startingIndex, int numberOfRecords, object sortData);
        List<PartnerEntity> ListDealers();
        List<PartnerEntity> ListDealers(string searchText, int startingIndex, int numberOfRecords, object sortData);
        bool NewPartner(PartnerEntity partner);
        bool NewPartner(PartnerEntity partner, List<ImageModel> images);
        bool DeletePartner(PartnerEntity partner);
        bool DeleteAllPartner();
        bool ModifyPartner(PartnerEntity partner);
        bool ModifyPartner(PartnerEntity partner, List<ImageModel> images);
        /// <summary>
        /// The dealer and customer checks take a partner id and a name, but the party check below
        /// takes only the name.
        /// </summary>
        List<PartnerEntity> IsDealerAlreadyExistByName(string partnerId, string name);
        List<PartnerEntity> IsCustomerAlreadyExistByName(string partnerId, string name);

        List<PartnerEntity> IsPartyAlreadyExistByName(string name);
    }
}
