/*
 * Carries changes to one product batch: the same fields as the batch number DTO plus a string Id,
 * with nullable dates and ClientId and a whole-number OpeningStock.
 */
using System;

namespace UnitOfWorkDemo.Core.Models.ProductCode
{
    public class BatchNumberUpdateDTO
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public string CompanyId { get; set; }

        public Guid? ClientId { get; set; }
        public string BatchNo { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public DateTime? MFGDate { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal SalePrice { get; set; }

        public decimal SalePriceB { get; set; }

        public decimal SalePriceC { get; set; }
        public decimal MRP { get; set; }
        public int OpeningStock { get; set; }
    }
}
