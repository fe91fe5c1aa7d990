using BusinessLayer.Services;
using CommonLib;
using DataLayer;
using System;
using BusinessLayer.Interface;
using UnitOfWorkDemo.Core.Models;
using System.Net.Http.Json;
using System.Net.Http;
using UnitOfWorkDemo.Core.Models.SaleSetting;
using System.Net.Http.Headers;

namespace BusinessLayer
{
    /// <summary>
    /// Implements IManageTransactionSetting for sale settings; each instance builds its own HTTP
    /// client and config helpers.
    /// </summary>
    public class ManageTransactionSetting : IManageTransactionSetting
    {
        private readonly HttpClient? _httpClient;
        private readonly ICommonFuncDI? _commonFunc;
        private readonly ConfigReadSaleSetting? _config;
        IFileConfig? _fileConfig;

        /// <summary>
        /// The service provider is accepted but not stored; only fileConfig comes from the caller.
        /// </summary>
        public ManageTransactionSetting(IServiceProvider serviceProvider, IFileConfig fileConfig)
        {
            _fileConfig = fileConfig;
            _httpClient = new HttpClient();
            _commonFunc = new CommonFuncDI();
            _config = new ConfigReadSaleSetting();
        }

        /// <summary>
        /// Always reports success and ignores the input.
        /// </summary>
        public bool AddTransactionSetting(TransactionSettingPost saleSettingPost)
        {
            return true;
        }

        public bool UpdateTransactionSetting(TransactionSettingUpdate saleSettingPost)
        {
            return true;
        }

        /// <summary>
        /// Always returns null, so callers must handle a missing setting.
        /// </summary>
        public TransactionSettingDetail GetTransactionSetting(string companyId, TransactionType transactionType, bool? isPaymentIn = null)
        {
            return null;
        }

        public bool DeleteTransactionSetting(string id)
        {
            return true;
        }
    }
}
