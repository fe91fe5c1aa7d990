/*
 * Holds a company's full details as plain settable properties with no logic of their own. These
 * include contact data, tax identifiers and types, bank data, terms, and two optional image
 * arrays.
 */
using EntityLayer;
using System;
using System.ComponentModel;

namespace UnitOfWorkDemo.Core.Models.Company
{
    public class CompanyCreateReturn
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Pincode { get; set; }
        public string StateCode { get; set; }
        public string Mobile { get; set; }
        public string? UPIId { get; set; }
         public string? EmailAddress { get; set; }
        public string? CompanyWebstie { get; set; }
        /// <summary>
        /// The global:: prefix starts name lookup at the root namespace. That makes Common resolve
        /// to the top-level namespace even if a nested namespace shares the name.
        /// </summary>
        public global::Common.CommonInfo.StoreTypes CompanyType { get; set; }
        public global::Common.CommonInfo.GSTTypes GSTType { get; set; }
        public string? GSTNumber { get; set; }
        public string? PanCardNumber { get; set; }
        public string? GSTUserName { get; set; }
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
        /// <summary>
        /// DefaultValue only records null as the default for tools and serializers that read it. It
        /// assigns nothing, so the property is null until set.
        /// </summary>
        [DefaultValue(null)]
        public byte[]? Logo1 { get; set; }
        [DefaultValue(null)]
        public byte[]? StampLogo { get; set; }
        public Nullable<Guid> ClientEntityId { get; set; }
    }
}
