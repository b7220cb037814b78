/*
 * Internal module attribute holding one integer version, fixed at construction.
 */
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// AllowMultiple false limits each module to a single instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }
}
