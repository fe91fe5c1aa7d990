/*
 * Builds a flat list row from a ProductEntity, optionally with the category name from a
 * ProductCategoryEntity. The one-argument constructor copies product fields one by one, and the
 * two-argument constructor runs it first and then sets Category. CompareTo lets rows be sorted:
 * rows that match on a fixed set of price, batch and expiry fields compare as 0, and other rows
 * order by name. The rows hold no shared state and depend on no call order beyond what the
 * constructors chain.
 */
using CommonLib;
using EntityLayer;
using System;
using System.ComponentModel;
using System.Security.Cryptography;

namespace EntityLayer
{
    /// <summary>
    /// Display row for product lists, carrying a copy of product fields plus the category name.
    /// </summary>
    public class ProductListEntity : IComparable<ProductListEntity>
    {
        /// <summary>
        /// Leaves every property at its default. The copying constructor chains here, so this runs
        /// before any field is copied from the product.
        /// </summary>
        public ProductListEntity() { }

        /// <summary>
        /// Flattens a product into a list row. RowIdUserWise, CreatedBy, CreatedTime and Category
        /// are not copied and stay default.
        /// </summary>
        public ProductListEntity(ProductEntity p):this()
        {
            // A null p throws NullReferenceException here, before any field is set. Copies are
            // shallow: strings and values are assigned, and reference-typed members point to the
            // same objects as the product's.
            HSNCode = p.HSNCode;
            CostPrice = p.CostPrice;
            Id = p.Id;
            Name = p.Name;
            Alias = p.Alias;
            ConFactor = p.ConFactor;
            ConType = p.ConType;
            AlternateUnit = p.AlternateUnit;
            SellPriceA = p.SellPriceA;
            SellPriceB = p.SellPriceB;
            SellPriceC = p.SellPriceC;
            MRP = p.MRP;
            BatchNumber = p.BatchNumber;
            ExpiryDate = p.ExpiryDate;
            MFGDate = p.MFGDate;
            Pack = p.Pack;
            IsTaxIncludedInCostPrice = p.IsTaxIncludedInCostPrice;
            IsTaxIncludedInSellPrice = p.IsTaxIncludedInSellPrice;
            Unit = p.Unit;
            // SecondUnit is always Pcs here, whatever the product's own SecondUnit holds.
            SecondUnit = (Unit)Enum.Parse(typeof(Unit), "Pcs");
            GSTTaxSlab = p.GSTTaxSlab;
            OpeningStock = p.OpeningStock;
            Quantity = p.Quantity;
            Discount = p.Discount;
            SupplierId = p.SupplierId;
            SupplierName = p.SupplierName;
            IsSupplierName = p.IsSupplierName;
            // Quantity, LastUpdatedBy, LastUpdatedTime, Alias, AlternateUnit, ConFactor and
            // ConType are assigned twice with the same source, so the repeats change nothing.
            Quantity = p.Quantity;
            ProductType = p.ProductType;
            RemainingQuantity = p.RemainingQuantity;
            CESS = p.CESS;
            Commission = p.Commission;
            SizeName = p.SizeName;
            BrandName = p.BrandName;
            // The byte array is shared, not cloned. Writing into Image's bytes on either the row
            // or the product changes both.
            Image = p.Image;
            Weight = p.Weight;
            CompanyId = p.CompanyId;
            ClientId = p.ClientId;
            Guid = p.Guid;
            IsUpdated = p.IsUpdated;
            IsDeleted = p.IsDeleted;
            LastUpdatedBy = p.LastUpdatedBy;
            LastUpdatedTime = p.LastUpdatedTime;
            LastUpdatedBy = p.LastUpdatedBy;
            LastUpdatedTime = p.LastUpdatedTime;
            Code = p.Code;
            CategoryId = p.CategoryId;
            SubCategoryId = p.SubCategoryId;
            AverageCostPrice = p.AverageCostPrice;
            Alias = p.Alias;
            AlternateUnit = p.AlternateUnit;
            ConFactor = p.ConFactor;
            ConType = p.ConType;
        }
        /// <summary>
        /// Adds the category name; c must not be null.
        /// </summary>
        public ProductListEntity(ProductEntity p, ProductCategoryEntity c):this(p)
        {
            // Category is the only value this overload adds. It is written after this(p) has
            // finished, so nothing in that constructor can overwrite it.
            Category = c.Category;
        }

        public string Id { get; set; }
        public string HSNCode { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public Unit? AlternateUnit { get; set; } //alternate unit
        public decimal ConFactor { get; set; }
        public string ConType { get; set; }
        public string Category { get; set; }
        public decimal CostPrice { get; set; }
        public decimal Commission { get; set; }
        public decimal SellPriceA { get; set; }
        public decimal SellPriceB { get; set; }
        public decimal SellPriceC { get; set; }
        public decimal MRP { get; set; }
        public decimal CESS { get; set; }
        public string BatchNumber { get; set; }
        /// <summary>
        /// ExpiryDate is non-nullable and is compared for exact equality in CompareTo, time of day
        /// included. Two rows that differ only by a few seconds of expiry therefore take the
        /// name-ordering branch.
        /// </summary>
        public DateTime ExpiryDate { get; set; }
        public DateTime? MFGDate { get; set; }
        public string Pack { get; set; }
        public bool IsTaxIncludedInCostPrice { get; set; }
        public bool IsTaxIncludedInSellPrice { get; set; }
        /// <summary>
        /// Unit is held as a string here, while AlternateUnit and SecondUnit use the Unit enum
        /// type.
        /// </summary>
        public string Unit { get; set; }
        public Unit SecondUnit { get; set; }
        public decimal Discount { get; set; }
        public string SupplierId { get; set; }
        public string SupplierName { get; set; }
        public bool IsSupplierName { get; set; }
        public decimal? AverageCostPrice { get; set; }
        public decimal? OpeningStock { get; set; }
        public decimal Quantity { get; set; }
        public ProductType ProductType { get; set; }
        public decimal? RemainingQuantity { get; set; }
        public string CategoryId { get; set; }
        public string SubCategoryId { get; set; }
        public GSTTaxSlabEnum GSTTaxSlab { get; set; }
        public string BrandName { get; set; }
        public string SizeName { get; set; }
        public byte[] Image { get; set; }
        public decimal? Weight { get; set; }

        //columns for every table
        public string CompanyId { get; set; }
        public Guid? ClientId { get; set; }
        public string LastUpdatedBy { get; set; }
        public DateTime? LastUpdatedTime { get; set; }
        /// <summary>
        /// DefaultValueAttribute is only metadata for designers and serializers and does not assign
        /// anything. IsUpdated stays null unless a constructor or caller sets it.
        /// </summary>
        [DefaultValue(true)]
        public bool? IsUpdated { get; set; }
        public string RowIdUserWise { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// As with IsUpdated, the attribute sets nothing: IsDeleted starts null on a row built with
        /// the parameterless constructor.
        /// </summary>
        [DefaultValue(false)]
        public bool? IsDeleted { get; set; }
        public DateTime? CreatedTime { get; set; }
        public string Code { get; set; }
        public Guid Guid { get; set; }
        /// <summary>
        /// Returns 0 when every listed field matches; otherwise orders by name (null names as
        /// empty), and a null other sorts first.
        /// </summary>
        public int CompareTo(ProductListEntity? other)
        {
            if (other == null)
            {
                return 1;
            }
            // Same field set as ProductEntity.Equals; keep the two lists in step.
            if (Name != other.Name || HSNCode != other.HSNCode || BatchNumber != other.BatchNumber ||
                  CostPrice != other.CostPrice || SellPriceA != other.SellPriceA || SellPriceB != other.SellPriceB ||
                  SellPriceC != other.SellPriceC || MRP != other.MRP ||
                  ExpiryDate != other.ExpiryDate)
            {
                // Uses culture-sensitive string comparison. For example, with names "Apple" and
                // "Banana" the result is negative, so Apple sorts first. A null name is compared
                // as "", which places it before any non-empty name.
                return (Name ?? string.Empty).CompareTo(other.Name ?? string.Empty);
            }
            // Reached only when all nine listed fields match. List.Sort is not stable, so such
            // rows may come out in any relative order.
            return 0;
        }
    }
}
