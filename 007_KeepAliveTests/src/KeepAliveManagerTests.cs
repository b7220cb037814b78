/*
 * Empty test class with only a parameterless constructor and no tests.
 */
namespace KeepAlive.Tests
{
    public class KeepAliveManagerTests
    {
        public KeepAliveManagerTests()
        {
        }
    }
}
