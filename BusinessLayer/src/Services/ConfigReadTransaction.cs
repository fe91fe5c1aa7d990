/*
 * Supplies transaction, inventory, ledger and vehicle URL templates from app settings. Unlike the
 * readers that look keys up on each access, it reads every key once while the object is
 * constructed. Each get-only property initializer calls Get in declaration order, so a single
 * absent key makes the constructor throw ConfigurationErrorsException and no instance is created,
 * even for a caller that needs only one template. APIPath builds one instance in its constructor
 * and fills two of these templates.
 */
using System.Configuration;

namespace BusinessLayer.Services
{
    public class ConfigReadTransaction
    {
        /// <summary>
        /// Must be static, because property initializers cannot reference instance members. The
        /// message names the key, for example "Missing AppSetting: ListHead".
        /// </summary>
        private static string Get(string key) =>
        ConfigurationManager.AppSettings[key]
        ?? throw new ConfigurationErrorsException($"Missing AppSetting: {key}");

        // Auto-properties for AppSettings keys
        public string NextReceiptNumber { get; } = Get("NextReceiptNumber");
        /// <summary>
        /// Keys are looked up in declaration order. If both MaxInvoiceNumber and ListHead are
        /// absent, the exception names MaxInvoiceNumber, and ListHead is reported only on the next
        /// construction after that entry is added.
        /// </summary>
        public string MaxInvoiceNumber { get; } = Get("MaxInvoiceNumber");
        public string MaxQuotationNumber { get; } = Get("MaxQuotationNumber");
        public string MaxSaleReturnNumber { get; } = Get("MaxSaleReturnNumber");
        public string MaxPurchaseReturnNumber { get; } = Get("MaxPurchaseReturnNumber");
        public string MaxDebitNoteNumber { get; } = Get("MaxDebitNoteNumber");
        public string MaxCreditNoteNumber { get; } = Get("MaxCreditNoteNumber");
        public string MaxWorkOrderEntryNumber { get; } = Get("MaxWorkOrderEntryNumber");
        public string MaxDeliveryChallanNumber { get; } = Get("MaxDeliveryChallanNumber");
        public string MaxBillOfMaterialNumber { get; } = Get("MaxBillOfMaterialNumber");
        public string MaxPurchaseOrderNumber { get; } = Get("MaxPurchaseOrderNumber");
        public string MaxBillNumber { get; } = Get("MaxBillNumber");
        public string MaxPaymentNumber { get; } = Get("MaxPaymentNumber");
        public string NextPaymentNumber { get; } = Get("NextPaymentNumber");
        public string MaxExpenseNumber { get; } = Get("MaxExpenseNumber");

        /// <summary>
        /// Values are captured at construction and cannot be reassigned, so an instance keeps the
        /// templates it started with for its whole life.
        /// </summary>
        public string AddTransactionHead { get; } = Get("AddTransactionHead");
        public string ModifyTransactionHead { get; } = Get("ModifyTransactionHead");
        public string RemoveTransaction { get; } = Get("RemoveTransaction");
        public string AddTransactionByHeadNBody { get; } = Get("AddTransactionByHeadNBody");
        public string ModifyTransactionByHeadNBody { get; } = Get("ModifyTransactionByHeadNBody");

        public string AddTransactionWithImages { get; } = Get("AddTransactionWithImages");
        public string ModifyTransactionWithImages { get; } = Get("ModifyTransactionWithImages");
        public string AddTransactionForPayment { get; } = Get("AddTransactionForPayment");
        public string ModifyTransactionForPayment { get; } = Get("ModifyTransactionForPayment");

        public string ListInventory { get; } = Get("ListInventory");
        public string ListInventoryDetails { get; } = Get("ListInventoryDetails");
        public string GetRemainingQuantity { get; } = Get("GetRemainingQuantity");
        public string GetOpeningStock { get; } = Get("GetOpeningStock");
        /// <summary>
        /// Like every property here, these are string snapshots that nothing writes after
        /// construction, so concurrent readers see the same values.
        /// </summary>
        public string ListHead { get; } = Get("ListHead");
        public string ListHeadById { get; } = Get("ListHeadById");
        public string ListHeadByTransactionTypeNReceiptNum { get; } = Get("ListHeadByTransactionTypeNReceiptNum");
        public string ListInventoryDetailsByBatchNumber { get; } = Get("ListInventoryDetailsByBatchNumber");
        public string GetOpeningStockByBatchNumber { get; } = Get("GetOpeningStockByBatchNumber");
        public string ListHeadByAccountTypeNPartnerId { get; } = Get("ListHeadByAccountTypeNPartnerId");

        public string ListHeadByRefReceiptNumber { get; } = Get("ListHeadByRefReceiptNumber");
        public string ListHeadforEwaybill { get; } = Get("ListHeadforEwaybill");
        public string ListAllHeadByTransactionType { get; } = Get("ListAllHeadByTransactionType");
        public string ListHeadLedger { get; } = Get("ListHeadLedger");
        public string ListHeadByPartnerId { get; } = Get("ListHeadByPartnerId");
        public string ListHeadByPartnerIdRange { get; } = Get("ListHeadByPartnerIdRange");
        public string ListHeadTransactionTypeByRange { get; } = Get("ListHeadTransactionTypeByRange");
        
        public string ListHeadAsync { get; } = Get("ListHeadAsync");
        public string ListHeadCount { get; } = Get("ListHeadCount");

        public string ListInventoryByCategory { get; } = Get("ListInventoryByCategory");

        public string ListPartnerTransactions { get; } = Get("ListPartnerTransactions");
        public string ListPartnerTransactionsByRange { get; } = Get("ListPartnerTransactionsByRange");
        public string ListPartnerTransactionsCount { get; } = Get("ListPartnerTransactionsCount");
        public string GetPreviousBalance { get; } = Get("GetPreviousBalance");

        /// <summary>
        /// These names are used exactly as app-settings keys, so a misspelt entry in the config
        /// file shows up as a construction failure, not as a wrong URL.
        /// </summary>
        public string GetSale { get; } = Get("GetSale");
        public string TotalTransaction { get; } = Get("TotalTransaction");
        public string ListBody { get; } = Get("ListBody");
        public string ListBodyById { get; } = Get("ListBodyById");
        public string GetRemainingQuantityWithReceipt { get; } = Get("GetRemainingQuantityWithReceipt");
        public string ListInventoryCount { get; } = Get("ListInventoryCount");

        public string ListProductsWithOutQuantity { get; } = Get("ListProductsWithOutQuantity");
        public string RemoveTransactionWithAvgPrice { get; } = Get("RemoveTransactionWithAvgPrice");
        public string DeleteTransactionSoft { get; } = Get("DeleteTransactionSoft");
        /// <summary>
        /// APIPath fills this template's {startIndex}, {numberOfRecords} and {productName} tokens.
        /// A token the configured text lacks is not substituted, and a token it has that APIPath
        /// does not fill stays in the URL literally.
        /// </summary>
        public string ListProductsWithRemainingQuantityForBatchNumber { get; } = Get("ListProductsWithRemainingQuantityForBatchNumber");
        public string ListBatchNumbersWithRemainingQuantity { get; } = Get("ListBatchNumbersWithRemainingQuantity");
        public string GetHeadByIdAndUpdated { get; } = Get("GetHeadByIdAndUpdated");
        public string GetHeadWithId { get; } = Get("GetHeadWithId");
        public string ListHeadByDate { get; } = Get("ListHeadByDate");
        public string ListHeadByGuids { get; } = Get("ListHeadByGuids");
        public string ListHeadUpdated { get; } = Get("ListHeadUpdated");
        public string ListHeadAll { get; } = Get("ListHeadAll");
        public string ListHeadPaymentByReference { get; } = Get("ListHeadPaymentByReference");
        public string ListHeadByReferenceReceipt { get; } = Get("ListHeadByReferenceReceipt");
        public string GetSingleHeadById { get; } = Get("GetSingleHeadById");
        public string ListHeadPaymentByUPI { get; } = Get("ListHeadPaymentByUPI");
        public string ListHeadWithEWayBill { get; } = Get("ListHeadWithEWayBill");
        public string ListHeadDebitOrCredit { get; } = Get("ListHeadDebitOrCredit");
        public string ListHeadWithoutGuid { get; } = Get("ListHeadWithoutGuid");
        public string ListHeadByTypeAndRef { get; } = Get("ListHeadByTypeAndRef");
        public string ListHeadByPartnerIdWithRefTransaction { get; } = Get("ListHeadByPartnerIdWithRefTransaction");
        public string ListHeadByPaymentOpp { get; } = Get("ListHeadByPaymentOpp");
        public string ListHeadByInvoiceType { get; } = Get("ListHeadByInvoiceType");
        public string ListHeadByOppositeInvoiceType { get; } = Get("ListHeadByOppositeInvoiceType");
        public string ListHeadByPaymentDetails { get; } = Get("ListHeadByPaymentDetails");
        public string ListHeadByDateAndTransactionType { get; } = Get("ListHeadByDateAndTransactionType");
        /// <summary>
        /// APIPath fills {categoryId}, {subCategoryId}, {searchText}, {startIndex} and
        /// {numberOfRecords} here, then appends "&amp;companyId=" and the escaped company id. The
        /// company id therefore becomes a query parameter only if this text already contains '?'.
        /// </summary>
        public string ListProductsWithRemainingQuantity { get; } = Get("ListProductsWithRemainingQuantity");
        public string ListTransactionBodies { get; } = Get("ListTransactionBodies");
        /// <summary>
        /// Adding a property anywhere in this class adds a key that every deployment must define,
        /// because every construction reads all of them.
        /// </summary>
        public string GetProductsByPartner { get; } = Get("GetProductsByPartner");

        #region Vehicle
        // Vehicle
        public string GetVehicleDetail { get; } = Get("GetVehicleDetail");
        /// <summary>
        /// These keys are read at construction like all the others, so removing one from app
        /// settings breaks every caller of this class, not only vehicle lookups.
        /// </summary>
        public string ListVehicleNumberAsync { get; } = Get("ListVehicleNumberAsync");
        public string VehicleDetailsSearchByDateRange { get; } = Get("VehicleDetailsSearchByDateRange");

        #endregion
    }
}
