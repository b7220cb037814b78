/*
 * Pairs a host IP address with an ASP.NET Core IPNetwork that is built from a prefix length. The
 * constructors take either a prefix length or an IPv4 dotted mask, which is converted to a prefix
 * length. TryParse reads "address/prefix" text, and ToString writes the same form back. Address
 * keeps the host exactly as given, not the network base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;
using System.Numerics;

namespace AppService.Network;
/// <summary>保存网络地址</summary>
internal class NetworkAddress
{
    /// <summary>类的实例构造</summary>
    /// <param name="address">网络中的某个主机地址</param>
    /// <param name="prefixLength">前缀长度</param>
    internal NetworkAddress(IPAddress address, int prefixLength)
    {
        Address = address;
        Network = new Microsoft.AspNetCore.HttpOverrides.IPNetwork(address, prefixLength);
    }

    /// <summary>类的实例构造</summary>
    /// <param name="address">网络中的某个主机地址</param>
    /// <param name="ipV4NetMask">网段的掩码</param>
    /// <exception cref="System.ArgumentException">address或ipV4NetMask格式无效时出现</exception>
    internal NetworkAddress(string address, string ipV4NetMask)
    {

        // The dotted-mask form is only accepted with an IPv4 host address.
        if (!IPAddress.TryParse(address, out var ip) || ip.AddressFamily != AddressFamily.InterNetwork)
        {
            throw new ArgumentException("address is invalid.");
        }
        if (!IPAddress.TryParse(ipV4NetMask, out var mask))
        {
            throw new ArgumentException("ipV4NetMask is invalid.");
        }

        // The prefix length is summed byte by byte from the mask.
        var prefixLength = 0;
        var maskBytes = mask.GetAddressBytes();
        var sectionStarted = false;
        foreach (var maskByte in maskBytes)
        {
            // The trailing-zero count gives the host bits in a byte; it is capped at 8 because a
            // zero byte, widened to an integer, would otherwise count past 8.
            var overFlowMask = Math.Min(BitOperations.TrailingZeroCount(maskByte), 8);
            byte validMask = (byte)(0xFF << overFlowMask);
            // A byte must be ones followed by zeros. 0xC0 has 6 trailing zeros and rebuilds to
            // 0xC0, so it passes, while 0xA0 has 5 and rebuilds to 0xE0, so it is rejected.
            if (validMask != maskByte)
            {
                throw new ArgumentException($"{mask} is invalid : {maskByte} (after the first LSB 1 bits all further bits must be set).");
            }
            else if (sectionStarted && maskByte != 0)
            {
                throw new ArgumentException($"{mask} is invalid : {maskByte} (after the first LSB 1 bits all further bits must be set).");
            }

            // The flag is set only for a partial byte like 0xC0, not for 0xFF or 0.
            sectionStarted = maskByte != 0xFF && maskByte != 0;
            prefixLength += (8 - overFlowMask);
        }

        Address = ip;
        Network = new Microsoft.AspNetCore.HttpOverrides.IPNetwork(ip, prefixLength);
    }

    /// <summary>类的实例构造</summary>
    /// <param name="address">网络中的某个主机地址</param>
    /// <param name="prefixLength">前缀长度/网段的掩码</param>
    /// <exception cref="ArgumentException">address格式无效时出现</exception>
    internal NetworkAddress(string address, int prefixLength)
    {
        // Unlike the mask constructor, this one accepts both IPv4 and IPv6 addresses.
        if (!IPAddress.TryParse(address, out var ip))
        {
            throw new ArgumentException("address is invalid.");
        }
        Address = ip;
        Network = new Microsoft.AspNetCore.HttpOverrides.IPNetwork(ip, prefixLength);
    }

    /// <summary>
    /// 主机地址
    /// </summary>
    public IPAddress Address { get; }
    /// <summary>
    /// 网段
    /// </summary>
    public Microsoft.AspNetCore.HttpOverrides.IPNetwork Network { get; }
    /// <summary>
    /// 解析文本
    /// </summary>
    /// <param name="str">文本内容</param>
    /// <param name="address">输出的网络地址对象</param>
    /// <returns>返回解析结果，true 解析成功；false 解析失败</returns>
    public static bool TryParse(string str, [NotNullWhen(true)] out NetworkAddress? address)
    {
        // Text without a slash fails; the part before the last slash must parse as an IP address.
        var index = str.LastIndexOf("/", StringComparison.InvariantCulture);
        if (index < 0)
        {
            address = null;
            return false;
        }

        var ip = str[..index];
        if (!IPAddress.TryParse(ip, out var ipAddress))
        {
            address = null;
            return false;
        }

        var prefixStr = str[(index + 1)..];
        var maxPrefixLength = ipAddress.AddressFamily == AddressFamily.InterNetwork ? 32 : 128;
        if (!int.TryParse(prefixStr, out var prefixLength) || prefixLength < 0 || prefixLength > maxPrefixLength)
        {
            address = null;
            return false;
        }
        address = new NetworkAddress(ipAddress, prefixLength);
        return true;
    }
    /// <summary>
    /// 显示实例的文本形式
    /// </summary>
    /// <returns>返回实例的文本形式</returns>
    public override string ToString()
    {
        return $"{Address}/{Network.PrefixLength}";
    }
}
