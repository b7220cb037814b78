// Stand-in for the LDAP client library Novell.Directory.Ldap (not served by the registry): search
// results, entries and attributes as 013_Ldap reads them, filled from the
// System.DirectoryServices.Protocols response in LdapConnection.Search.
namespace Novell.Directory.Ldap;

public interface ILdapSearchResults
{
    bool HasMore();

    /// <summary>The next entry; an error of the search (or a referral not followed) is thrown here.</summary>
    LdapEntry Next();
}

internal class LdapSearchResults : ILdapSearchResults
{
    private readonly Queue<object> items;

    internal LdapSearchResults(IEnumerable<object> entriesThenErrors)
    {
        items = new Queue<object>(entriesThenErrors);
    }

    public bool HasMore() => items.Count > 0;

    public LdapEntry Next() => items.Dequeue() switch
    {
        LdapEntry entry => entry,
        LdapException error => throw error,
        _ => throw new InvalidOperationException(),
    };
}

public class LdapEntry
{
    private readonly List<LdapAttribute> attributes;

    internal LdapEntry(string dn, List<LdapAttribute> attributes)
    {
        Dn = dn;
        this.attributes = attributes;
    }

    public string Dn { get; }

    public IEnumerable<LdapAttribute> GetAttributeSet() => attributes;

    public LdapAttribute? GetAttribute(string attrName) =>
        attributes.Find(a => a.Name.Equals(attrName, StringComparison.OrdinalIgnoreCase));
}

public class LdapAttribute
{
    internal LdapAttribute(string name, string[] values)
    {
        Name = name;
        StringValueArray = values;
    }

    public string Name { get; }

    public string? StringValue => StringValueArray.FirstOrDefault();

    public string[] StringValueArray { get; }
}
