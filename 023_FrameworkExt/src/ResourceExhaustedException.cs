namespace FrameworkExt;

/// <summary>
/// Thrown when a limited resource (a port, a slot, ...) has no free unit left.
/// </summary>
public class ResourceExhaustedException : Exception
{
    public ResourceExhaustedException(string message)
        : base(message)
    {
    }
}
