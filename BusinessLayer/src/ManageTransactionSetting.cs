/*
 * Stores and reads transaction settings through TableProvider. Incoming post and update models are
 * mapped to TransactionSettingEntity with the CommonFuncDI mapper, and stored rows are mapped back
 * to TransactionSettingDetail when read. Lookups filter on company, transaction type and an
 * optional payment direction. Delete needs only the Id.
 */
using BusinessLayer.Services;
using CommonLib;
using DataLayer;
using EntityLayer.TableEntity;
using System;
using BusinessLayer.Interface;
using UnitOfWorkDemo.Core.Models;
using System.Net.Http.Json;
using System.Net.Http;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using System.Net.Http.Headers;

namespace BusinessLayer
{
    public class ManageTransactionSetting : IManageTransactionSetting
    {
        private readonly HttpClient? _httpClient;
        private readonly ICommonFuncDI? _commonFunc;
        private readonly ConfigReadSaleSetting? _config;
        IFileConfig? _fileConfig;

        /// <summary>
        /// The mapper and the other helpers are built here directly rather than taken from
        /// serviceProvider. Every method below uses _commonFunc, so it is set in this constructor.
        /// </summary>
        public ManageTransactionSetting(IServiceProvider serviceProvider, IFileConfig fileConfig)
        {
            _fileConfig = fileConfig;
            _httpClient = new HttpClient();
            _commonFunc = new CommonFuncDI();
            _config = new ConfigReadSaleSetting();
        }

        /// <summary>
        /// Stores the setting as a new row with a new Id.
        /// </summary>
        public bool AddTransactionSetting(TransactionSettingPost saleSettingPost)
        {
            var setting = _commonFunc.Map<TransactionSettingEntity>(saleSettingPost);
            // The new Guid is set after mapping, so it replaces any Id the mapping carried over
            // from the post model.
            setting.Id = Guid.NewGuid();
            return TableProvider<TransactionSettingEntity>.Add(setting);
        }

        /// <summary>
        /// Overwrites the stored row with the same Id.
        /// </summary>
        public bool UpdateTransactionSetting(TransactionSettingUpdate saleSettingPost)
        {
            // The row to replace is found by the Id carried in the update model, so that model
            // must hold the Id of a stored setting.
            return TableProvider<TransactionSettingEntity>.Modify(_commonFunc.Map<TransactionSettingEntity>(saleSettingPost));
        }

        /// <summary>
        /// The company's setting for the type, or null when none is stored. A null isPaymentIn
        /// matches either direction.
        /// </summary>
        public TransactionSettingDetail GetTransactionSetting(string companyId, TransactionType transactionType, bool? isPaymentIn = null)
        {
            // When several rows match, the first one the provider returns is used. For example,
            // with isPaymentIn = true only payment-in rows match, while with null both the
            // payment-in and payment-out rows match.
            var setting = TableProvider<TransactionSettingEntity>.List(p => p.CompanyId == companyId && p.TransactionType == transactionType && (isPaymentIn == null || p.IsPaymentIn == isPaymentIn)).FirstOrDefault();
            return setting == null ? null : _commonFunc.Map<TransactionSettingDetail>(setting);
        }

        public bool DeleteTransactionSetting(string id)
        {
            // Guid.Parse throws FormatException when id is not a GUID. The entity handed to Remove
            // carries only the Id.
            return TableProvider<TransactionSettingEntity>.Remove(new TransactionSettingEntity { Id = Guid.Parse(id) });
        }
    }
}
