/*
 * Maps one row of the CompanyInformation table that describes a company: its identity and contact
 * details, tax registration, bank details, logo and stamp images, and header and footer lines.
 * Audit and sync fields come from Entity.
 */
using Common;
using CommonLib;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer
{
    [Table("CompanyInformation")]
    public class CompanyInformationEntity : Entity 
    { 
        /// <summary>
        /// The key is a string that the application supplies. DatabaseGeneratedOption.None stops
        /// the database from generating it, so Id must be set before insert.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public string? Name { get; set; }
        public string? Address { get; set; }
        public string? Pincode { get; set; }
        public string? StateCode { get; set; }
        /// <summary>
        /// MaxLength(40) limits the mobile value for validation and column sizing.
        /// </summary>
        [MaxLength(40)]
        public string? Mobile { get; set; }
        public string? UPIId { get; set; }
        public string? EmailAddress { get; set; }
        public string? CompanyWebstie { get; set; }
        public CommonInfo.StoreTypes CompanyType { get; set; }
        public CommonInfo.GSTTypes GSTType { get; set; }
        public string? GSTNumber { get; set; }
        public string? PanCardNumber { get; set; }
        public string? GSTUserName { get; set; }
        public string? GSPUserName { get; set; }
        public string? GSPPassword { get; set; }
        public string? TermsAndConditions { get; set; }
        public int? ReturnFrequency { get; set; }
        public bool? IsPrimaryCompany { get; set; }

        public string? BankName { get; set;}
        public string? BankAccountNumber { get; set;}
        public string? BankIFSCCode { get; set;}
        public string? BankBranch { get; set;}
        public string? AccountHolderName { get; set; }
        public string? LicenseNumber { get; set; }
        public string? City { get; set; }
        public byte[]? Logo1 { get; set; }
        public byte[]? StampLogo { get; set; }
        public string? GoogleReviewUrl { get; set; }
        public string? MenuUrl { get; set; }
        /// <summary>
        /// This non-nullable ClientId hides the nullable Entity.ClientId. Code that holds the
        /// object through an Entity reference reads the base property, not this one.
        /// </summary>
        public Guid ClientId { get; set; }
        public CurrencyType Currency { get; set; }
        public string HeadLine1 { get; set; }
        public string HeadLine2 { get; set; }
        public string FooterLine { get; set; }
        public string FooterLine2 { get; set; }

    }
}
