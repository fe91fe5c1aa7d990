/*
 * Adds Fynamics authorization to an HttpClient. Both a custom header literally named "Bearer" and
 * a standard Authorization Bearer header carry the same configured AccessTokenFynamics value,
 * alongside a JSON Accept header.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Policy;

namespace GSTRAPI.EWayBill
{
    public class FynamicsCommon
    {
        private IFileConfigGst _fileConfigGst;
        public FynamicsCommon(IFileConfigGst fileConfigGst)
        {
            _fileConfigGst = fileConfigGst;
        }
        public void AddHeaders(HttpClient client)
        {
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("Bearer", _fileConfigGst.AccessTokenFynamics);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _fileConfigGst.AccessTokenFynamics);
        }
    }
}
