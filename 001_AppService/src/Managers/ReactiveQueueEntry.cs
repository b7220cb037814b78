namespace AppService.Managers;

using System.Collections.Generic;
using FrameworkExt;

/// <summary>
/// Queue entry class, that can encapsulate one or more queue items.
/// </summary>
public class ReactiveQueueEntry<TEntry>
{
    /// <summary>
    /// Gets the entry value (mandatory).
    /// </summary>
    public TEntry Value { get; internal set; }

    /// <summary>
    /// Gets a value indicating whether there are multiple entries linked to the Value entry.
    /// </summary>
    public bool AreEntriesPacked => !Values.IsNullOrEmpty();

    /// <summary>
    /// Gets the additional entries that are linked to the main Value entry.
    /// </summary>
    public IList<TEntry> Values { get; internal set; }

    /// <summary>
    /// Gets the sequence number of the entry, for diagnostics purpose.
    /// </summary>
    public ulong SequenceNumber { get; internal set; }

    /// <summary>
    /// Returns the main value followed by any packed values, or null when there is no main value,
    /// so packed values are never returned without it.
    /// </summary>
    public IList<TEntry> GetAllEntries()
    {
        if (this.Value == null)
        {
            return null;
        }

        var allValues = new List<TEntry> { this.Value };
        // AreEntriesPacked already implies Values is non-null; the extra check keeps AddRange safe
        // if that property changes.
        if (this.AreEntriesPacked && this.Values != null)
        {
            allValues.AddRange(this.Values);
        }

        return allValues;
    }

    public override string ToString()
    {
        var res = $"{nameof(ReactiveQueueEntry<TEntry>)}: {nameof(this.SequenceNumber)} = {this.SequenceNumber} | {nameof(this.Value)} = {this.Value} | {nameof(this.AreEntriesPacked)} = {this.AreEntriesPacked} | ";

        // Only the count of packed values is written, not their contents, to keep the text short.
        var entries = this.AreEntriesPacked ? $"{nameof(this.Values)} has {this.Values?.Count} items" : string.Empty;
        return res + entries;
    }
}
