/*
 * Carries a product's fields for an edit. Unlike in ProductNewDTO, ExpiryDate, SecondUnit,
 * ProductType and GSTTaxSlab are nullable and CategoryId is an int. Alias and SubcategoryId are
 * absent.
 */
using CommonLib;
using System;
using System.ComponentModel;

namespace UnitOfWorkDemo.Core.Models.Product
{
    public class ProductUpdateDTO
    {
        public string Id { get; set; }
        public string HSNCode { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
        public string Pack { get; set; }
        public decimal CostPrice { get; set; }
        public decimal SellPriceA { get; set; }
        public decimal SellPriceB { get; set; }
        public decimal SellPriceC { get; set; }
        public decimal MRP { get; set; }
        public decimal CESS { get; set; }
        public string BatchNumber { get; set; }
        /// <summary>
        /// With ExpiryDate nullable, a missing date arrives as null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? ExpiryDate { get; set; }
        public DateTime? MFGDate { get; set; }
        public bool IsTaxIncludedInCostPrice { get; set; }
        public bool IsTaxIncludedInSellPrice { get; set; }
        public string Unit { get; set; }
        public Unit? SecondUnit { get; set; }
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
        /// DefaultValue(null) records a default for tools that read it and assigns nothing.
        /// </summary>
        [DefaultValue(null)]
        public byte[]? Image { get; set; }
        /// <summary>
        /// ProductType and GSTTaxSlab may be null here, unlike in ProductNewDTO, so readers must
        /// handle null before using them.
        /// </summary>
        public ProductType? ProductType { get; set; }
        public GSTTaxSlabEnum? GSTTaxSlab { get; set; }
        public string? CompanyId { get; set; }
        public bool? isSeparateProductsForEveryCompany { get; set; }
        public string? Code { get; set; }
        public Nullable<Guid> ClientId { get; set; }
    }
}
