/*
 * Calls a remote HTTP API to add, update, fetch and delete transaction settings. Each URL is the
 * configured base address plus a route template from a sale-setting config object. Every call
 * blocks on .Result until the response arrives. Add, update and delete throw an Exception holding
 * the response body on a non-success status, and otherwise read a bool from the JSON body. Get
 * returns null instead.
 */
using BusinessLayer.Interface;
using BusinessLayer.Services;
using CommonLib;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using UnitOfWorkDemo.Core.Models.SaleSetting;

namespace BusinessLayer.API
{
	public class ManageTransactionSettingAPI : IManageTransactionSetting
	{
		private readonly HttpClient _httpClient;
		private readonly ICommonFuncDI _commonFunc;
		private readonly ConfigReadSaleSetting _config;

		private IFileConfig _fileConfig;

		public ManageTransactionSettingAPI(IServiceProvider serviceProvider, IFileConfig  fileConfig)
		{
			_fileConfig = fileConfig;
			// One HttpClient is created per instance and reused for all four requests.
			_httpClient = new HttpClient();
			_commonFunc = new CommonFuncDI();
			_config = new ConfigReadSaleSetting();
		}

		public bool AddTransactionSetting(TransactionSettingPost saleSettingPost)
		{
			var url = _fileConfig.BaseUrlAPI + _config.AddTransactionSetting;
			var response = _httpClient.PostAsJsonAsync(url, saleSettingPost).Result;

			if (!response.IsSuccessStatusCode)
			{
				throw new Exception(response.Content.ReadAsStringAsync().Result);
			}
			return response.Content.ReadFromJsonAsync<bool>().Result;
		}

		public bool UpdateTransactionSetting(TransactionSettingUpdate saleSettingPost)
		{
			var url = _fileConfig.BaseUrlAPI + _config.UpdateTransactionSetting;
			// Updates are sent with POST, like adds, only to a different route.
			var response = _httpClient.PostAsJsonAsync(url, saleSettingPost).Result;

			if (!response.IsSuccessStatusCode)
			{
				throw new Exception(response.Content.ReadAsStringAsync().Result);
			}
			return response.Content.ReadFromJsonAsync<bool>().Result;
		}

		public TransactionSettingDetail GetTransactionSetting(string companyId, TransactionType transactionType, bool? isPaymentIn = null)
		{
			// The enum goes in as its integer value, so a member valued 2 yields "2". A null
			// isPaymentIn becomes empty text in the route.
			var url = _fileConfig.BaseUrlAPI + _config.GetTransactionSetting.Replace("{companyId}", companyId).Replace("{transactionType}", ((int)transactionType).ToString()).Replace("{isPaymentIn}", isPaymentIn.ToString());
			var response = _httpClient.GetAsync(url).Result;

			if (!response.IsSuccessStatusCode)
			{
				var result = response.Content.ReadAsStringAsync().Result;
				// Unlike the other calls, a failed status does not throw, so callers must handle a
				// null result.
				return null;
			}
			return response.Content.ReadFromJsonAsync<TransactionSettingDetail>().Result;
		}

		public bool DeleteTransactionSetting(string id)
		{
			// The id is inserted into the route as given, without URL encoding.
			var url = _fileConfig.BaseUrlAPI + _config.DeleteTransactionSetting.Replace("{id}", id);
			var response = _httpClient.DeleteAsync(url).Result;
			if (!response.IsSuccessStatusCode)
			{
				throw new Exception(response.Content.ReadAsStringAsync().Result);
			}
			return response.Content.ReadFromJsonAsync<bool>().Result;
		}
	}
}
