/*
 * Supplies party, user and partner URL templates from app settings. Nothing is cached, so every
 * property read performs a fresh lookup.
 */
using System.Configuration;

namespace BusinessLayer.Services
{
    public class ConfigReadParty
    {

        /// <summary>
        /// Uses no instance state. An absent key throws ConfigurationErrorsException whose message
        /// names the key, for example "Missing key: PartyById".
        /// </summary>
        private string Get(string key) =>
        ConfigurationManager.AppSettings[key]
        ?? throw new ConfigurationErrorsException($"Missing key: {key}");


        /// <summary>
        /// Each property passes its key as a string literal, so renaming a property does not change
        /// the key it reads.
        /// </summary>
        public string AddParty => Get("AddParty");
        public string AddUser => Get("AddUser");

        public string ModifyUser => Get("ModifyUser");

        public string ListUsers => Get("ListUsers");

        public string ListUsersWithCompanyDetail => Get("ListUsersWithCompanyDetail");

        public string RemoveParty => Get("RemoveParty");
        public string ListParties => Get("ListParties");
        public string ModifyParty => Get("ModifyParty");
        public string PartyById => Get("PartyById");
        public string PartyByName => Get("PartyByName");
        public string PartiesByRange => Get("PartiesByRange");
        public string PartiesIQueryable => Get("PartiesIQueryable");
        public string PartiesSupplier => Get("PartiesSupplier");
        public string PartiesCustomer => Get("PartiesCustomer");
        public string PartiesSearchText => Get("PartiesSearchText");
        public string PartiesCount => Get("PartiesCount");
        public string IsDealerAlreadyExistByName => Get("IsDealerAlreadyExistByName");
        public string IsCustomerAlreadyExistByName => Get("IsCustomerAlreadyExistByName");
        public string IsPartyAlreadyExistByName => Get("IsPartyAlreadyExistByName");
        public string AddPartnerWithDocuments => Get("AddPartnerWithDocuments");
        public string ModifyPartnerWithDocuments => Get("ModifyPartnerWithDocuments");
        public string ListPartnersWithSelDateOfBirth => Get("ListPartnersWithSelDateOfBirth");
        public string ListPartnersWithSelAnniversary => Get("ListPartnersWithSelAnniversary");
        /// <summary>
        /// Adding a property here adds no requirement at construction: its key is needed only when
        /// that property is read.
        /// </summary>
        public string LoginUserWithCompanyDetail => Get("LoginUserWithCompanyDetail");

    }
}
