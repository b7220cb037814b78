/*
 * Declares an empty internal sealed attribute type with no members.
 */
namespace Microsoft.CodeAnalysis
{
#pragma warning disable
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
