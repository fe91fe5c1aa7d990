/*
 * Maps a product row in Products, holding price tiers, tax-inclusion flags, batch and expiry data,
 * stock quantities, units and supplier details. Equals treats two products as the same when their
 * name, HSN code, batch, prices and expiry all match, whatever their Id or stock.
 */
using Common;
using CommonLib;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EntityLayer
{
    [Table("Products")]
    public class ProductEntity : Entity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public string HSNCode { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public Unit? AlternateUnit { get; set; } //alternate unit
        public decimal ConFactor { get; set; }
        public string ConType { get; set; }
        public string CategoryId { get; set; }
        public string SubCategoryId { get; set; }
        public string Pack { get; set; }
        public decimal CostPrice { get; set; }
        public decimal? AverageCostPrice { get; set; }
        public decimal SellPriceA { get; set; }
        public decimal SellPriceB { get; set; }
        public decimal SellPriceC { get; set; }
        public decimal MRP { get; set; }
        public decimal CESS { get; set; }
        public string BatchNumber { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime? MFGDate { get; set; }
        public bool IsTaxIncludedInCostPrice { get; set; }
        public bool IsTaxIncludedInSellPrice { get; set; }
        public string Unit { get; set; }
        public Unit SecondUnit { get; set; }
        public decimal Discount { get; set; }
        public decimal Commission { get; set; }
        public string SupplierId { get; set; }
        public string SupplierName { get; set; }
        public bool IsSupplierName { get; set; }
        /// <summary>
        /// DefaultValue(0) is metadata only, so a new product still has OpeningStock null.
        /// </summary>
        [DefaultValue(0)]
        public decimal? OpeningStock { get; set; }
        public decimal Quantity { get; set; }
        public decimal? RemainingQuantity { get; set; }
        public string BrandName { get; set; }
        public string SizeName { get; set; }
        public decimal? Weight { get; set; }
        public byte[]? Image { get; set; }
        public ProductType ProductType { get; set; }
        public GSTTaxSlabEnum GSTTaxSlab { get; set; }
        /// <summary>
        /// Hides the inherited Entity.CompanyId with a separate non-nullable property.
        /// </summary>
        public string CompanyId { get; set; }
        public string Code { get; set;}
        /// <summary>
        /// Returns false when obj is null or not a ProductEntity. Otherwise it compares nine fields
        /// with ==, so strings match case-sensitively and decimals by value: 2.50 equals 2.5.
        /// </summary>
        public override bool Equals(object obj)
        {
            ProductEntity p = (obj as ProductEntity);
            if(p==null)
            {
                return false;
            }
            // Any single differing field makes the products unequal. For example, the same name
            // and batch with MRP 100 against 110 returns false.
            if (Name != p.Name || HSNCode != p.HSNCode || BatchNumber != p.BatchNumber ||
                  CostPrice != p.CostPrice || SellPriceA != p.SellPriceA || SellPriceB != p.SellPriceB ||
                  SellPriceC != p.SellPriceC || MRP != p.MRP ||
                  ExpiryDate != p.ExpiryDate)
            {
                return false;
            }
            return true;
        }
    }
}
