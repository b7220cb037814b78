// Stand-in for the LDAP client library Novell.Directory.Ldap (not served by the registry): the error
// 013_Ldap catches, carrying the LDAP result code that System.DirectoryServices.Protocols reported
// (80 where it names none), or the stand-in's own for a failed connect (81) or TLS handshake (113).
namespace Novell.Directory.Ldap;

public class LdapException : Exception
{
    internal LdapException(int resultCode, string message)
        : base(message)
    {
        ResultCode = resultCode;
    }

    public int ResultCode { get; }
}
