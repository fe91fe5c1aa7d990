// Stand-in for the GST provider's server: what it keeps between calls (see Program.cs).
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace GspServer;

public class GspStore
{
    /// <summary>The GSTINs signed in and when.</summary>
    public ConcurrentDictionary<string, DateTime> Sessions { get; } = new();
    public ConcurrentDictionary<long, JsonObject> EWayBills { get; } = new();
    public ConcurrentDictionary<string, JsonObject> Parties { get; } = new(StringComparer.OrdinalIgnoreCase);
    public ConcurrentQueue<GspReturn> Returns { get; } = new();

    private long lastNumber = 121000000000;
    public long NextEWayBillNumber() => Interlocked.Increment(ref lastNumber);
}

/// <summary>One GSTR-1 or GSTR-3B post: the form, the action (save, file, proceed, reset) and the body.</summary>
public record GspReturn(string Form, string Action, string ReferenceId, JsonObject Body);
