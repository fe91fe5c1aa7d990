namespace TelveVex.Tables
{
    /// <summary>
    /// What a report download gives back: whether it worked, the message (on success the path
    /// written) and any data.
    /// </summary>
    public class Result
    {
        public Result(bool success, string error, object data)
        {
            Success = success;
            Error = error;
            Data = data;
        }

        public bool Success { get; }
        public string Error { get; }
        public object Data { get; }
    }
}
