/*
 * Declares three internal attribute types that each hold the value passed to their constructor: a
 * byte array of nullability flags, a single context flag byte, and an int version.
 */
#pragma warning disable 1591

namespace System.Runtime.CompilerServices
{
    using System;

    /// <summary>
    /// AllowMultiple and Inherited are both false: at most one instance per target, and it is not
    /// carried over to derived types or overriding members.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false
    )]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single flag is wrapped in a one-element array so readers of NullableFlags always see
        /// an array.
        /// </summary>
        public NullableAttribute(byte flag) => this.NullableFlags = new[] { flag };

        public NullableAttribute(byte[] flags) => this.NullableFlags = flags;

    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Method |
        AttributeTargets.Interface |
        AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false
    )]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte flag) => this.Flag = flag;
    }

    [AttributeUsage(
        AttributeTargets.Module,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int version) => this.Version = version;
    }
}
