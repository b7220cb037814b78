/*
 * Internal sealed marker attribute with no members, so it carries no data.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
