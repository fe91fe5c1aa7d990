/*
 * Carries a new company's details: contact and address, CompanyType, tax and bank fields, HeadLine
 * and FooterLine texts, logo and stamp images, a client id and an optional ReturnFrequency.
 */
using System;
using System.ComponentModel;

namespace UnitOfWorkDemo.Core.Models.Company
{
    public class CompanyPost
    {


        public string Id { get; set; }

        public string Name { get; set; }
        public string Address { get; set; }
        public string Pincode { get; set; }
        public string StateCode { get; set; }
        public string Mobile { get; set; }
        public string UPIId { get; set; }
        public string EmailAddress { get; set; }
        public string CompanyWebstie { get; set; }


        /// <summary>
        /// The global:: prefix is needed because inside this namespace Common would first resolve
        /// to UnitOfWorkDemo.Core.Models.Common instead of the outer Common namespace.
        /// </summary>
        public global::Common.CommonInfo.StoreTypes CompanyType { get; set; }

        public string GSTNumber { get; set; }
        public string PanCardNumber { get; set; }
        public string GSPUserName { get; set; }
        public string GSPPassword { get; set; }
        public string TermsAndConditions { get; set; }
        public bool? IsPrimaryCompany { get; set; }
        public string BankName { get; set; }
        public string BankAccountNumber { get; set; }
        public string BankIFSCCode { get; set; }
        public string BankBranch { get; set; }
        public string AccountHolderName { get; set; }
        public string LicenseNumber { get; set; }
        public string HeadLine1 { get; set; }


        public string HeadLine2 { get; set; }

        public string FooterLine { get; set; }


        public string FooterLine2 { get; set; }


        public string City { get; set; }


        /// <summary>
        /// DefaultValue only records metadata for tools and serializers that read it; it assigns
        /// nothing, and the array is null until it is set anyway.
        /// </summary>
        [DefaultValue(null)]
        public byte[] Logo1 { get; set; }

        [DefaultValue(null)]
        public byte[] StampLogo { get; set; }

        public Guid? ClientEntityId { get; set; }
		public CommonLib.GSTReturnFrequencyEnum? ReturnFrequency { get; set; }
	}
}
