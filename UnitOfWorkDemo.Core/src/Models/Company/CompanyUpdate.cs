/*
 * Carries changed company details with the same fields as the company post model, but it names the
 * client id ClientId and has no DefaultValue attributes on the image arrays.
 */
using System;

namespace UnitOfWorkDemo.Core.Models.Company
{
    public class CompanyUpdate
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
        /// global:: keeps Common from binding to UnitOfWorkDemo.Core.Models.Common, which lookup
        /// from this namespace would otherwise find first.
        /// </summary>
        public global::Common.CommonInfo.StoreTypes CompanyType { get; set; }

        public string GSTNumber { get; set; }
        public string PanCardNumber { get; set; }
        public string GSPUserName { get; set; }
        public string GSPPassword { get; set; }
        public string TermsAndConditions { get; set; }
        /// <summary>
        /// This property is nullable, so a missing value stays null instead of becoming false.
        /// </summary>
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
        public CommonLib.GSTReturnFrequencyEnum? ReturnFrequency { get; set; }
        /// <summary>
        /// Logo1 and StampLogo are raw byte arrays and stay null until they are set.
        /// </summary>
        public byte[] Logo1 { get; set; }


        public byte[] StampLogo { get; set; }

        public Guid? ClientId { get; set; }

    }
}
