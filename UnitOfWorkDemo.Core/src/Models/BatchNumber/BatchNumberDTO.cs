/*
 * Carries one product batch for a company and an optional client: batch number, optional expiry
 * and MFG dates, purchase price, three sale prices, MRP and a whole-number opening stock.
 */
using EntityLayer.TableEntity;
using System;


namespace UnitOfWorkDemo.Core.Models.BatchNumber
{
    public class BatchNumberDTO
    {
        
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
