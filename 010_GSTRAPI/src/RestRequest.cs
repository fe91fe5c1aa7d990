namespace GSTRAPI;

/// <summary>
/// Holds the given string but exposes nothing.
/// </summary>
internal class RestRequest
{
    public RestRequest()
    {
    }

    private string v;

    public RestRequest(string v)
    {
        this.v = v;
    }
}
