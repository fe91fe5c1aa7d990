/*
 * Performs a blocking GET to an API path joined with a pre-formatted parameter string and
 * deserializes the JSON reply into the requested type. Headers come from EWayBill.FynamicsCommon,
 * which is built on the same IFileConfigGst. A non-success status yields default(T), which is null
 * for reference types, instead of an exception.
 */
using Common;
using GSTRAPI.Interface;
using Newtonsoft.Json;
using System;
using System.Net.Http;

namespace GSTRAPI
{
    public class CommonAPI 
    {
        private IFileConfigGst _fileConfigGst;

        #region Constructor

        public CommonAPI(IFileConfigGst fileConfigGst)
        {
            this._fileConfigGst = fileConfigGst;
        }

        #endregion Constructor


        public T GetRequest<T>(string apiPath, string parameters)
        {
            apiPath = apiPath + parameters;
            T response;
            response = default(T);

            // A new client per request, so the headers added below apply to this call only.
            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(apiPath);

            EWayBill.FynamicsCommon fynamicsCommon = new EWayBill.FynamicsCommon(_fileConfigGst);
            fynamicsCommon.AddHeaders(client);

            // .Result blocks until the reply arrives, and network failures surface wrapped in
            // AggregateException.
            HttpResponseMessage responseMessage = client.GetAsync(apiPath).Result;

            if (responseMessage.IsSuccessStatusCode)
            {
                var result = responseMessage.Content.ReadAsStringAsync().Result;

                response = JsonConvert.DeserializeObject<T>(result);
            }

            return response;
        }
    } //CommonAPI
}
