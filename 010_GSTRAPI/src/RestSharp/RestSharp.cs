using System.Net.Http;
using System.Threading.Tasks;

namespace RestSharp
{
    class RestClient
    {
        /// <summary>
        /// Holds the endpoint options passed in by the caller. Each authentication or OTP call
        /// builds a new client, so these options never outlive one request.
        /// </summary>
        private RestClientOptions options;

        public RestClient(RestClientOptions options)
        {
            this.options = options;
        }

        /// <summary>
        ///  Get async 
        /// </summary>
        internal async Task<ResultReturn> GetAsync(GSTRAPI.RestRequest request)
        {
            ResultReturn result = new ResultReturn();
            return result;
        }

        /// <summary>
        /// Post async
        /// </summary>
        internal async Task<ResultReturn> PostAsync(GSTRAPI.RestRequest request)
        {            
            ResultReturn result = new ResultReturn();
            return result;
        }

        internal async Task<T> PostAsync<T>(GSTRAPI.RestRequest request)
        {
            T result = default;
            return result;
        }
    } //RestClient

    /// <summary>
    /// Result Return
    /// </summary>
    public class ResultReturn
    {
        public string Content { get; set; }
        /// <summary>
        /// The setter is internal, so code outside this assembly can read this flag but cannot set
        /// it.
        /// </summary>
        public bool IsSuccessStatusCode { get; internal set; }
    } //ResultReturn

    /// <summary>
    /// To Make Available RestSharp.RestClientOptions
    /// </summary>
    class RestClientOptions
    {
        public RestClientOptions()
        {

        } //RestClientOptions

        /// <summary>
        /// The string is the full endpoint. Callers build it from baseUrl, which always ends in
        /// "/", plus a configured path.
        /// </summary>
        public RestClientOptions(string uriString) 
        {
        } //RestClientOptions
    }
}
