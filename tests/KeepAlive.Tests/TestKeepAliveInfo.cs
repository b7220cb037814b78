namespace KeepAlive.Tests
{
    /// <summary>
    /// Test data: the info a keep-alive carries in the 007 tests.
    /// </summary>
    public record TestKeepAliveInfo(string A, string B);
}
