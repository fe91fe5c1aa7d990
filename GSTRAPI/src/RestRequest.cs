using Newtonsoft.Json;
using System.Collections.Generic;

namespace GSTRAPI;

/// <summary>
/// One request: a resource relative to the client's endpoint, headers and a JSON body written
/// by Newtonsoft.Json, so the models' [JsonProperty] names are sent.
/// </summary>
internal class RestRequest
{
    public RestRequest()
    {
    }

    private string resource;

    public RestRequest(string resource)
    {
        this.resource = resource;
    }

    public string Resource => resource ?? "";
    public List<KeyValuePair<string, string>> Headers { get; } = new List<KeyValuePair<string, string>>();
    public string JsonBody { get; private set; }

    public RestRequest AddHeader(string name, string value)
    {
        Headers.Add(new KeyValuePair<string, string>(name, value));
        return this;
    }

    public RestRequest AddJsonBody<T>(T body)
    {
        JsonBody = JsonConvert.SerializeObject(body);
        return this;
    }
}
