/*
 * Maps network interface names to the three physical connectors (Control, SFP1, SFP2) and back. It
 * also gives each connector a fixed index and each name a route metric. The names fall into two
 * sets: lan0–lan2, which IsR5InterfaceId singles out, and the eth0/avio2net names. All matching
 * uses case-sensitive string switches, so an unlisted name or different casing ends up in the
 * default branch.
 */
using System.Collections.Generic;

namespace InternalTypes.Network;

public static class NetworkConnectorUtils
{
    public const string Eth0     = "eth0";
    public const string Avio2Net = "avio2net";

    public const string Avio2NetSfp1 = "avio2netSfp1";
    public const string Avio2NetSfp2 = "avio2netSfp2";

    public const string CipEth0 = "lan0";
    public const string CipEth1 = "lan1";
    public const string CipEth2 = "lan2";

    /// <summary>
    /// Several names lead to one connector; for example, eth0, avio2net and lan0 all give Control.
    /// A name not listed gives Unknown.
    /// </summary>
    public static NetworkConnector InterfaceIdToInternalNetworkConnector(string interfaceName)
    {
        NetworkConnector connector;

        switch (interfaceName)
        {
            case Avio2Net:
            case Eth0:
            case CipEth0:

                connector = NetworkConnector.Control;
                break;

            case Avio2NetSfp1:
            case CipEth1:

                connector = NetworkConnector.SFP1;
                break;

            case Avio2NetSfp2:
            case CipEth2:

                connector = NetworkConnector.SFP2;
                break;

            default:
                connector = NetworkConnector.Unknown;
                break;
        }

        return connector;
    }

    /// <summary>
    /// Reverses the mapping above and returns every name for the connector. Unknown or any other
    /// value gives an empty list. Each call builds a new list.
    /// </summary>
    public static List<string> InternalNetworkConnectorToInterfaceId(this NetworkConnector networkConnector)
    {
        List<string> id;

        switch (networkConnector)
        {
            case NetworkConnector.Control:
                id = new List<string> { Avio2Net, Eth0, CipEth0 };
                break;

            case NetworkConnector.SFP1:
                id = new List<string> { Avio2NetSfp1, CipEth1 };
                break;

            case NetworkConnector.SFP2:
                id = new List<string> { Avio2NetSfp2, CipEth2 };
                break;

            default:
                id = new List<string> { };
                break;
        }

        return id;
    }

    /// <summary>
    /// Gives Control 0, SFP1 1 and SFP2 2. The default branch also gives 0, so Unknown gets the
    /// same index as Control.
    /// </summary>
    public static int NetworkConnectorToConvertIpInterfaceIndex(this NetworkConnector connector)
    {
        int index;

        switch (connector)
        {
            case NetworkConnector.Control:

                index = 0;
                break;

            case NetworkConnector.SFP1:

                index = 1;
                break;

            case NetworkConnector.SFP2:

                index = 2;
                break;

            default:
                index = 0;
                break;
        }

        return index;
    }

    /// <summary>
    /// True only for lan0, lan1 and lan2, compared exactly. Null or any other text gives false.
    /// </summary>
    public static bool IsR5InterfaceId(string interfaceId)
    {
        bool isR5;

        if (interfaceId == CipEth0 ||
            interfaceId == CipEth1 ||
            interfaceId == CipEth2)
        {
            isR5 = true;
        }
        else
        {
            isR5 = false;
        }

        return isR5;
    }

    public static bool IsNotR5InterfaceId(this string interfaceId)
        => !IsR5InterfaceId(interfaceId);



    /// <summary>
    /// A lower metric means the route is preferred: avio2net is 100, eth0 200, avio2netSfp1 300 and
    /// avio2netSfp2 400. The lan names and unknown names fall to 65535.
    /// </summary>
    public static uint GetRouteMetricForInterface(string interfaceName)
    {
        uint metric;

        switch (interfaceName)
        {
            case Avio2Net:

                metric = 100;
                break;

            case Eth0:

                metric = 200;
                break;

            case Avio2NetSfp1:

                metric = 300;
                break;

            case Avio2NetSfp2:

                metric = 400;
                break;


            default:
                metric = 65535;
                break;
        }

        return metric;
    }
}
