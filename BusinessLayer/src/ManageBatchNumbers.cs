/*
 * Looks up batch-number records for a product through BatchNumberProvider, and can narrow them to
 * one batch number. Both lookups first check CommonBusniess.IsEveryCompanyHasSeparateCustomers().
 * When it is true, results are limited to rows of the currently selected company plus rows that
 * have no company set. Otherwise the company is not considered.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using EntityLayer.TableEntity;
using CommonLib;
using DataLayer;
using BusinessLayer.Interface;

namespace BusinessLayer {
    public class ManageBatchNumbers : IManageBatchNumbers {
        private IFileConfig _fileConfig;
        private IManageTransactions _manageTransactions;

        public ManageBatchNumbers(IFileConfig fileConfig, IManageTransactions manageTransactions) {
            _fileConfig = fileConfig;
            _manageTransactions = manageTransactions;
        }


        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// A row with a null or empty CompanyId counts as shared, so it matches whichever company
        /// is selected. The selected id goes through Convert.ToString so that it can be compared
        /// with the string CompanyId.
        /// </summary>
        public List<BatchNumberEntity> GetBatchNumberByProductId(string productId) {
            if (CommonBusniess.IsEveryCompanyHasSeparateCustomers()) {
                ICommonFuncDI commonLib = new CommonFuncDI();
                string companyId = Convert.ToString(commonLib.GetSelectedCompanyId());
                return BatchNumberProvider.List(p => p.ProductId == productId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
            }
            else
                return BatchNumberProvider.List(p => p.ProductId == productId);

        }
        /// <summary>
        /// This uses the same company rule as GetBatchNumberByProductId and adds a match on
        /// BatchNo. A list is returned, so every row with that batch and product comes back, not
        /// just one.
        /// </summary>
        public List<BatchNumberEntity> GetBatchNumberEntityByBatchNumber(string BatchNumber, string productId) {
            if (CommonBusniess.IsEveryCompanyHasSeparateCustomers()) {
                ICommonFuncDI commonLib = new CommonFuncDI();
                string companyId = Convert.ToString(commonLib.GetSelectedCompanyId());
                return BatchNumberProvider.List(p => p.BatchNo == BatchNumber && p.ProductId == productId && (p.CompanyId == companyId || string.IsNullOrEmpty(p.CompanyId)));
            }
            else
                return BatchNumberProvider.List(p => p.BatchNo == BatchNumber && p.ProductId == productId);
        }
    }
}
