/*
 * Holds company URL templates, read from app settings when an instance is created through field
 * initializers keyed by the constants below. Unlike the other readers, an absent key leaves its
 * value null instead of throwing. Each value can be overwritten per instance, either through its
 * property setter or through its public field.
 */
using System.Configuration;

namespace BusinessLayer.Services
{
    public class ConfigReadCompany
    {
        /// <summary>
        /// These hold key names only; the fields below look their values up with them, so changing
        /// a constant changes which app setting is read.
        /// </summary>
        private const string ADDCOMPANY = "AddCompany";
        private const string REMOVECOMPANY = "RemoveCompany";
        private const string LISTCOMPANIES = "ListCompanies";
        private const string MODIFYCOMPANY = "ModifyCompany";
        private const string COMPANYBYID = "CompanyById";
        private const string COMPANYBYNAME = "CompanyByName";
        private const string COMPANYBYMOBILE = "CompanyByMobile";

        /// <summary>
        /// Each property only forwards to its public field, so a write through either one is seen
        /// by both.
        /// </summary>
        public string AddCompany
        {
            get
            {
                return _addCompany;
            }
            set
            {
                _addCompany = value;
            }
        }

        public string RemoveCompany
        {
            get
            {
                return _removeCompany;
            }
            set
            {
                _removeCompany = value;
            }
        }

        public string ListCompanies
        {
            get
            {
                return _listCompanies;
            }
            set
            {
                _listCompanies = value;
            }
        }
        public string ModifyCompany
        {
            get
            {
                return _modifyCompany;
            }
            set
            {
                _modifyCompany = value;
            }
        }
        public string CompanyById
        {
            get
            {
                return _companyById;
            }

            set
            {
                _companyById = value;
            }
        }
        public string CompanyByName
        {
            get
            {
                return _companyByName;
            }

            set
            {
                _companyByName = value;
            }
        }

        public string CompanyByMobile
        {
            get
            {
                return _companyByMobile;
            }

            set
            {
                _companyByMobile = value;
            }
        }

        /// <summary>
        /// These initializers run when the object is constructed, before any constructor body, even
        /// though the fields come after the properties. Each value is captured then and is not read
        /// again.
        /// </summary>
        public string _addCompany = ConfigurationManager.AppSettings[ADDCOMPANY];
        public string _removeCompany = ConfigurationManager.AppSettings[REMOVECOMPANY];
        public string _listCompanies = ConfigurationManager.AppSettings[LISTCOMPANIES];
        public string _modifyCompany = ConfigurationManager.AppSettings[MODIFYCOMPANY];
        public string _companyById = ConfigurationManager.AppSettings[COMPANYBYID];
        public string _companyByName = ConfigurationManager.AppSettings[COMPANYBYNAME];
        public string _companyByMobile = ConfigurationManager.AppSettings[COMPANYBYMOBILE];
    }
}
