/*
 * Provides a small client under the RestSharp namespace built on HttpClient. RestClient joins its
 * base URL with a request's resource and copies the request's headers and optional JSON body into
 * an HttpRequestMessage. It returns the body text, the success flag and the numeric status as
 * ResultReturn. GetAsync and PostAsync return that result whatever the status, while PostAsync<T>
 * throws HttpRequestException on failure and otherwise deserializes the body with Json.NET.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace RestSharp
{
    /// <summary>
    /// Holds only its options, and each send creates and disposes its own HttpClient.
    /// </summary>
    class RestClient
    {
        private RestClientOptions options;

        public RestClient(RestClientOptions options)
        {
            this.options = options;
        }

        public RestClient(string baseUrl) : this(new RestClientOptions(baseUrl))
        {
        }

        /// <summary>
        ///  Get async 
        /// </summary>
        internal async Task<ResultReturn> GetAsync(GSTRAPI.RestRequest request)
        {
            return await SendAsync(HttpMethod.Get, request);
        }

        /// <summary>
        /// Post async
        /// </summary>
        internal async Task<ResultReturn> PostAsync(GSTRAPI.RestRequest request)
        {            
            // Does not throw on an error status, so callers must check IsSuccessStatusCode
            // themselves.
            return await SendAsync(HttpMethod.Post, request);
        }

        /// <summary>
        /// Posts and reads the JSON answer as T; a non-success status throws.
        /// </summary>
        internal async Task<T> PostAsync<T>(GSTRAPI.RestRequest request)
        {
            ResultReturn result = await SendAsync(HttpMethod.Post, request);
            if (!result.IsSuccessStatusCode)
            {
                // The message carries the numeric status and the full body text, for example
                // "Request failed with status code 401: ..." followed by the server's reply.
                throw new HttpRequestException($"Request failed with status code {result.StatusCode}: {result.Content}");
            }
            // Json.NET maps the body into T, and a body that is not valid JSON for T throws here.
            return JsonConvert.DeserializeObject<T>(result.Content);
        }

        /// <summary>
        /// Sends the request's headers and JSON body to the endpoint plus the request's resource.
        /// </summary>
        private async Task<ResultReturn> SendAsync(HttpMethod method, GSTRAPI.RestRequest request)
        {
            using HttpClient client = new HttpClient();
            using HttpRequestMessage message = new HttpRequestMessage(method, options.BaseUrl + request.Resource);
            // Only a non-null JsonBody creates content, and that content carries a Content-Type of
            // application/json.
            if (request.JsonBody != null)
            {
                message.Content = new StringContent(request.JsonBody, Encoding.UTF8, "application/json");
            }
            foreach (var header in request.Headers)
            {
                // Content headers such as Content-Type are refused on the request headers, so they
                // go on the content instead, replacing any value StringContent already set.
                // Without content, such a header is dropped.
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            using HttpResponseMessage response = await client.SendAsync(message);
            // The body is read while the response is still in scope, before the using declaration
            // disposes it.
            return new ResultReturn
            {
                Content = await response.Content.ReadAsStringAsync(),
                IsSuccessStatusCode = response.IsSuccessStatusCode,
                StatusCode = (int)response.StatusCode
            };
        }
    } //RestClient

    /// <summary>
    /// Result Return
    /// </summary>
    public class ResultReturn
    {
        public string Content { get; set; }
        public bool IsSuccessStatusCode { get; internal set; }
        public int StatusCode { get; internal set; }
    } //ResultReturn

    /// <summary>
    /// To Make Available RestSharp.RestClientOptions
    /// </summary>
    class RestClientOptions
    {
        public RestClientOptions()
        {

        } //RestClientOptions

        public RestClientOptions(string uriString) 
        {
            BaseUrl = uriString;
        } //RestClientOptions

        /// <summary>
        /// Kept as a plain string and joined directly to the resource, so a trailing '/' passes
        /// through exactly as configured.
        /// </summary>
        public string BaseUrl { get; set; }
    }
}
