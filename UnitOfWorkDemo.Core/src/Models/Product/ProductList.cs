/*
 * Lists a product with its pricing, tax, stock, batch, supplier and image data, with no logic of
 * its own. It shares most fields with ProductNewDTO and ProductUpdateDTO, though CategoryId here
 * is an int.
 */
using CommonLib;
using System;

namespace UnitOfWorkDemo.Core.Models.Product
{
    public class ProductList
    {

        public string Id { get; set; }
        public string HSNCode { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
        public string Pack { get; set; }
        public decimal CostPrice { get; set; }
        /// <summary>
        /// Three sell price tiers, A, B and C, sit beside cost price and MRP, all as decimals.
        /// </summary>
        public decimal SellPriceA { get; set; }
        public decimal SellPriceB { get; set; }
        public decimal SellPriceC { get; set; }
        public decimal MRP { get; set; }
        public decimal CESS { get; set; }
        public string BatchNumber { get; set; }
        /// <summary>
        /// ExpiryDate cannot be null while MFGDate can, so an unset expiry reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ExpiryDate { get; set; }
        public DateTime? MFGDate { get; set; }
        public bool IsTaxIncludedInCostPrice { get; set; }
        public bool IsTaxIncludedInSellPrice { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Unit in this declaration names a type, not the string property Unit above. C# resolves
        /// type names separately from members.
        /// </summary>
        public Unit SecondUnit { get; set; }
        public decimal Discount { get; set; }
        public decimal Commission { get; set; }
        public string SupplierId { get; set; }
        public string SupplierName { get; set; }
        public bool IsSupplierName { get; set; }
        public decimal OpeningStock { get; set; }
        public decimal Quantity { get; set; }
        public decimal? RemainingQuantity { get; set; }
        public string BrandName { get; set; }
        public string SizeName { get; set; }
        public decimal? Weight { get; set; }
        public byte[] Image { get; set; }
        public ProductType ProductType { get; set; }
        public GSTTaxSlabEnum GSTTaxSlab { get; set; }
        public string CompanyId { get; set; }
        public string Code { get; set; }
    }
}
