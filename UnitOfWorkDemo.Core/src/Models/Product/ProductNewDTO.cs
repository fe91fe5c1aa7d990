/*
 * Carries a new product's fields. Compared with ProductList it adds Alias, SubcategoryId, a
 * per-company flag and ClientId, and it makes CategoryId a string. Several text fields and
 * OpeningStock may be null.
 */
using CommonLib;
using EntityLayer;
using System;
using System.ComponentModel;

namespace UnitOfWorkDemo.Core.Models.Product
{
    public class ProductNewDTO
    {
        public string Id { get; set; }
        public string HSNCode { get; set; }
        public string Name { get; set; }
        public string? Alias { get; set; }
        /// <summary>
        /// CategoryId is a string here but an int in ProductList and ProductUpdateDTO, so mapping
        /// between them needs a conversion.
        /// </summary>
        public string CategoryId { get; set; }
        public string? SubcategoryId { get; set; }
        public string? Pack { get; set; }
        public decimal CostPrice { get; set; }
        public decimal SellPriceA { get; set; }
        public decimal SellPriceB { get; set; }
        public decimal SellPriceC { get; set; }
        public decimal MRP { get; set; }
        public decimal CESS { get; set; }
        public string? BatchNumber { get; set; }
        /// <summary>
        /// ExpiryDate is non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime ExpiryDate { get; set; }
        public DateTime? MFGDate { get; set; }
        public bool IsTaxIncludedInCostPrice { get; set; }
        public bool IsTaxIncludedInSellPrice { get; set; }
        public string Unit { get; set; }
        public Unit SecondUnit { get; set; }
        public decimal Discount { get; set; }
        public decimal Commission { get; set; }
        public string? SupplierId { get; set; }
        public string? SupplierName { get; set; }
        public bool IsSupplierName { get; set; }
        public decimal? OpeningStock { get; set; }
        public decimal Quantity { get; set; }
        public decimal? RemainingQuantity { get; set; }
        public string? BrandName { get; set; }
        public string? SizeName { get; set; }
        public decimal? Weight { get; set; }
        /// <summary>
        /// DefaultValue(null) is metadata only, and the array stays null until assigned.
        /// </summary>
        [DefaultValue(null)]
        public byte[]? Image { get; set; }
        public ProductType ProductType { get; set; }
        public GSTTaxSlabEnum GSTTaxSlab { get; set; }
        public string? CompanyId { get; set; }
        /// <summary>
        /// A nullable bool has three states, so null must be handled apart from false.
        /// </summary>
        public bool? isSeparateProductsForEveryCompany { get; set; }
        public Nullable<Guid> ClientId { get; set; }
        public string? Code { get; set; }
    }
}
