/*
 * Describes one overlay's state as an immutable value type: an enable flag, a position, a size, an
 * index and an opacity. Equals, the == and != operators and GetHashCode all compare or combine the
 * same seven properties, and ToString prints them in declaration order. A default instance has
 * every number zero and Enable false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ConvertIP.Types;

public readonly struct CipOverlayStatus : IEquatable<CipOverlayStatus>
{
    public bool Enable { get; init; }
    public uint PositionX { get; init; }
    public uint PositionY { get; init; }
    public uint Width { get; init; }
    public uint Height { get; init; }
    public uint SrfIndex { get; init; }
    public OverlayOpacity Opacity { get; init; }

    /// <summary>
    /// Renders text such as CipOverlayStatus { Enable = True, PositionX = 10, ... }. PrintMembers
    /// always returns true, so a space precedes the closing brace.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("CipOverlayStatus");
        sb.Append(" { ");
        if (this.PrintMembers(sb))
        {
            sb.Append(' ');
        }
        sb.Append('}');
        return sb.ToString();
    }
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Enable = ");
        // The boxed bool prints as True or False, and the uint properties below print as decimal.
        builder.Append((object)this.Enable);
        builder.Append(", ");
        builder.Append("PositionX = ");
        builder.Append(this.PositionX);
        builder.Append(", ");
        builder.Append("PositionY = ");
        builder.Append(this.PositionY);
        builder.Append(", ");
        builder.Append("Width = ");
        builder.Append(this.Width);
        builder.Append(", ");
        builder.Append("Height = ");
        builder.Append(this.Height);
        builder.Append(", ");
        builder.Append("SrfIndex = ");
        builder.Append(this.SrfIndex);
        builder.Append(", ");
        builder.Append("Opacity = ");
        builder.Append((object)this.Opacity);
        return true;
    }

    public static bool operator !=(CipOverlayStatus left, CipOverlayStatus right) =>
        !(left == right);

    public static bool operator ==(CipOverlayStatus left, CipOverlayStatus right) =>
        left.Equals(right);


    /// <summary>
    /// Combines the seven property hashes as h * -1521134295 + next in declaration order, matching
    /// the fields Equals compares, so equal values hash equally.
    /// </summary>
    public override int GetHashCode() =>
        (((((EqualityComparer<bool>.Default.GetHashCode(Enable) * -1521134295 +
      EqualityComparer<uint>.Default.GetHashCode(PositionX)) * -1521134295 +
      EqualityComparer<uint>.Default.GetHashCode(PositionY)) * -1521134295 +
      EqualityComparer<uint>.Default.GetHashCode(Width)) * -1521134295 +
      EqualityComparer<uint>.Default.GetHashCode(Height)) * -1521134295 +
      EqualityComparer<uint>.Default.GetHashCode(SrfIndex)) * -1521134295 +
      EqualityComparer<OverlayOpacity>.Default.GetHashCode(Opacity);


    /// <summary>
    /// Returns false for null and for any boxed value of another type.
    /// </summary>
    public override bool Equals(object? obj) => obj is CipOverlayStatus status && Equals(status);

    public bool Equals(CipOverlayStatus other) =>
        EqualityComparer<bool>.Default.Equals(this.Enable, other.Enable) && EqualityComparer<uint>.Default.Equals(this.PositionX, other.PositionX) && EqualityComparer<uint>.Default.Equals(this.PositionY, other.PositionY) && EqualityComparer<uint>.Default.Equals(this.Width, other.Width) && EqualityComparer<uint>.Default.Equals(this.Height, other.Height) && EqualityComparer<uint>.Default.Equals(this.SrfIndex, other.SrfIndex) && EqualityComparer<OverlayOpacity>.Default.Equals(this.Opacity, other.Opacity);
}
