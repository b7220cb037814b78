/*
 * Stores name server search domains and addresses as a record. Its equality compares both lists by
 * content, its hash is built from both lists, and ToString prints each list in brackets.
 */
using FrameworkExt;

namespace AppService.Network;

public sealed record NameServers
{
    public List<string>? Search { get; init; }

    public List<string>? Addresses { get; init; }

    public bool Equals(NameServers? other)
    {
        if (other is null) return false;
        return Search.ContentEqual(other.Search) && Addresses.ContentEqual(other.Addresses);
    }

    public override int GetHashCode()
    {
        // Starts from seed 17 and adds Search, then Addresses.
        var hcb = new HashCodeBuilder(17);
        hcb.Add(Search);
        hcb.Add(Addresses);
        return hcb.Hash;
    }

    public override string ToString()
    {
        return $"{nameof(NameServers)} {{ {nameof(Search)} = {(Search == null ? string.Empty : "[" + string.Join(",", Search) + "]")}, "
            + $"{nameof(Addresses)} = {(Addresses == null ? string.Empty : "[" + string.Join(",", Addresses) + "]")}, }}";
    }
}
