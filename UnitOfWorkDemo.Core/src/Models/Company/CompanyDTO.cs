/*
 * Company data shape close to CompanyCreateReturn, but with no GSTType or GSTUserName and with
 * header and footer text lines added. Its client Guid is named ClientId rather than
 * ClientEntityId.
 */
using Common;
using EntityLayer;
using System;

namespace UnitOfWorkDemo.Core.Models.Company
{
    public class CompanyDTO
    {
        /// <summary>
        /// An explicit empty parameterless constructor keeps a public no-argument constructor
        /// available, so serializers and mappers can create the object before setting properties.
        /// </summary>
        public CompanyDTO()
        {

        }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Pincode { get; set; }
        public string StateCode { get; set; }
        public string Mobile { get; set; }
        public string? UPIId { get; set; }
         public string? EmailAddress { get; set; }
        public string? CompanyWebstie { get; set; }
        public CommonInfo.StoreTypes CompanyType { get; set; }
        public string? GSTNumber { get; set; }
        public string? PanCardNumber { get; set; }
        public string? GSPUserName { get; set; }
        public string? GSPPassword { get; set; }
        public string? TermsAndConditions { get; set; }
        public int? ReturnFrequency { get; set; }
        public bool? IsPrimaryCompany { get; set; }
        public string? BankName { get; set; }
        public string? BankAccountNumber { get; set; }
        public string? BankIFSCCode { get; set; }
        public string? BankBranch { get; set; }
        public string? AccountHolderName { get; set; }
        public string? LicenseNumber { get; set; }
        public string? City { get; set; }
        public string? HeadLine1 { get; set; }
        public string? HeadLine2 { get; set; }
        public string? FooterLine { get; set; }
        public string? FooterLine2 { get; set; }
        /// <summary>
        /// Unlike in CompanyCreateReturn, the image arrays carry no DefaultValue attribute. Both
        /// start as null.
        /// </summary>
        public byte[]? Logo1 { get; set; }
        public byte[]? StampLogo { get; set; }
        public Nullable<Guid> ClientId { get; set; }
    }
}
