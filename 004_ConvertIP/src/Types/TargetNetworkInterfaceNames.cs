namespace ConvertIP
{
    /// <summary>
    /// Names of the R5 network ports, by array position: lan0 is the control port, lan1 and lan2
    /// the two media (SFP) ports.
    /// </summary>
    public static class TargetNetworkInterfaceNames
    {
        public const string Lan0 = "lan0";
        public const string Lan1 = "lan1";
        public const string Lan2 = "lan2";
    }
}
