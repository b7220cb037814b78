/*
 * Holds a sender address and server port, KeyGenerator bytes with IV, KeyVersion and KeyId, an
 * enable flag and a SenderReceiverId byte array, as an immutable value type. Equals compares both
 * arrays by content and treats two null arrays as equal. That covers default(CipUsbStatus), whose
 * arrays are null. ToString prints a subset and shows the id through ToNmosIDFormat as grouped
 * hexadecimal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ConvertIP.Types;

public readonly struct CipUsbStatus : IEquatable<CipUsbStatus>
{
    /// <summary>
    /// Gives new CipUsbStatus() non-null arrays and address. default(CipUsbStatus) and array
    /// elements bypass this constructor, leaving SenderIP, KeyGenerator and SenderReceiverId null.
    /// </summary>
    public CipUsbStatus()
    {
        SenderIP = string.Empty;
        ServerPort = 0;
        KeyGenerator = Array.Empty<byte>();
        IV = 0ul;
        KeyVersion = 0;
        KeyId = 0ul;
        Enable = false;
        SenderReceiverId = Array.Empty<byte>();
    }

    public string SenderIP { get; init; }
    public uint ServerPort { get; init; }
    public byte[] KeyGenerator { get; init; }
    public ulong IV { get; init; }
    public uint KeyVersion { get; init; }
    public ulong KeyId { get; init; }
    public bool Enable { get; init; }

    public byte[] SenderReceiverId { get; init; }
    /// <summary>
    /// Recomputed from the current array contents on every read.
    /// </summary>
    public string SenderReceiverIdFormatted => ToNmosIDFormat(SenderReceiverId);

    public bool Equals(CipUsbStatus other)
    {
        // For each array, the first check requires both or neither to be null. The second passes
        // when this side is null (null != false) or when the elements match in order. So two nulls
        // pass, one null fails, {1,2} against {1,2} passes, and {1,2} against {2,1} fails.
        if (SenderIP == other.SenderIP
            && ServerPort == other.ServerPort
            && (KeyGenerator is null) == (other.KeyGenerator is null)
            && KeyGenerator?.SequenceEqual(other.KeyGenerator!) != false
            && IV == other.IV
            && KeyVersion == other.KeyVersion
            && KeyId == other.KeyId
            && Enable == other.Enable
            && (SenderReceiverId is null) == (other.SenderReceiverId is null)
            && SenderReceiverId?.SequenceEqual(other.SenderReceiverId!) != false)
        {
            return true;
        }

        return false;
    }

    public override int GetHashCode() =>
        base.GetHashCode();
    public override string ToString()
    {
        StringBuilder result = new StringBuilder();
        result.Append("{ ");

        // Using string interpolation to include property names
        result.Append($"{nameof(SenderIP)} = {SenderIP}, ");
        result.Append($"{nameof(ServerPort)} = {ServerPort}, ");
        // KeyId prints as 16 uppercase hex digits with leading zeros, so 255 becomes
        // 00000000000000FF. KeyGenerator, IV and KeyVersion are not printed.
        result.Append($"{nameof(KeyId)} = {KeyId:X16}, ");
        result.Append($"{nameof(Enable)} = {Enable}, ");
        result.Append($"{nameof(SenderReceiverId)} = {SenderReceiverIdFormatted} }}");

        return result.ToString();
    }

    /// <summary>
    /// Lays the bytes out in groups of 4, 2, 2, 2 and 6 as uppercase hex joined by hyphens. Bytes
    /// 01 through 10 give 01020304-0506-0708-090A-0B0C0D0E0F10. Missing positions become 00, bytes
    /// after index 15 are ignored, and null gives an empty string.
    /// </summary>
    private static string ToNmosIDFormat(byte[]? nmosIdBytes)
    {
        string result = string.Empty;
        if (nmosIdBytes is null)
        {
            return result;
        }

        // Inclusive start and end byte indices of each group.
        List<(int Start, int End)> lengths = new List<(int Start, int End)>();
        lengths.Add((0, 3));
        lengths.Add((4, 5));
        lengths.Add((6, 7));
        lengths.Add((8, 9));
        lengths.Add((10, 15));

        byte[] id = nmosIdBytes ?? Array.Empty<byte>();

        foreach ((int start, int end) in lengths)
        {
            for (int i = start; i <= end; ++i)
            {
                if (i < id.Length)
                {
                    result += id[i].ToString("X2");
                }
                else
                {
                    result += "00";
                }
            }


            result += "-";
        }

        // Every group appends a hyphen, so only the one after the last group is removed.
        return result.TrimEnd('-');
    }

    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("SenderIP = ");
        builder.Append((object?)SenderIP);
        builder.Append(", ");
        builder.Append("ServerPort = ");
        builder.Append(ServerPort);
        builder.Append(", ");
        builder.Append("KeyGenerator = ");
        builder.Append((object?)KeyGenerator);
        builder.Append(", ");
        builder.Append("IV = ");
        builder.Append(this.IV);
        builder.Append(", ");
        builder.Append("KeyVersion = ");
        builder.Append(this.KeyVersion);
        builder.Append(", ");
        builder.Append("KeyId = ");
        builder.Append(this.KeyId);
        builder.Append(", ");
        builder.Append("Enable = ");
        builder.Append(this.Enable);
        builder.Append(", ");
        builder.Append("SenderReceiverId = ");
        builder.Append((object?)SenderReceiverId);
        builder.Append(", ");
        builder.Append("SenderReceiverIdFormatted = ");
        builder.Append((object?)SenderReceiverIdFormatted);

        return true;
    }

    public static bool operator !=(CipUsbStatus left, CipUsbStatus right)
    {
        return !(left == right);
    }

    public static bool operator ==(CipUsbStatus left, CipUsbStatus right)
    {
        return left.Equals(right);
    }

    public override bool Equals(object? obj)
    {
        return obj is CipUsbStatus status && Equals(status);
    }
}
