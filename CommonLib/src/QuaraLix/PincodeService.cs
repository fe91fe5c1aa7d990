using System.Configuration;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace QuaraLix
{
    /// <summary>
    /// Looks up the state for an Indian postal code through the pincode API the PincodeApiUrl setting
    /// names ({pincode} is replaced by the code).
    /// </summary>
    public class PincodeService
    {
        private static readonly HttpClient client = new HttpClient();

        public static async Task<string> GetStateFromPincode(string pincode)
        {
            string url = ConfigurationManager.AppSettings["PincodeApiUrl"].Replace("{pincode}", pincode);

            var response = await client.GetAsync(url);
            // Failures come back as text in the same string as a state name, so callers must
            // compare against "API Error" and "Invalid Pincode".
            if (!response.IsSuccessStatusCode) return "API Error";

            var json = await response.Content.ReadAsStringAsync();

            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement[0];

            if (root.GetProperty("Status").GetString() != "Success")
                return "Invalid Pincode";

            // Only the first post office is read; its state is taken as the code's state.
            var postOffice = root.GetProperty("PostOffice")[0];
            return postOffice.GetProperty("State").GetString();
        }
    }
}
