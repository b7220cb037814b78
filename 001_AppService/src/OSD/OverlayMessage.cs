using FrameworkExt;

namespace AppService.OSD;

/// <summary>
/// Temporary (not persisted) message shown in the overlay message box
/// (LocalService.Controllers.OverlayMessage is its REST form).
/// </summary>
public readonly record struct OverlayMessage
{
    /// <summary>
    /// No message.
    /// </summary>
    public static OverlayMessage Default { get; } = new() { MessageId = OverlayMessageId.None, Severity = OverlayMessageSeverity.None };

    public OverlayMessageId MessageId { get; init; }

    public OverlayMessageSeverity Severity { get; init; }

    public List<string>? Args { get; init; }

    /// <summary>
    /// Args are compared by content, as in the REST form.
    /// </summary>
    public bool Equals(OverlayMessage other) =>
        MessageId == other.MessageId &&
        Severity == other.Severity &&
        (Args == null && other.Args == null || Args != null && other.Args != null && Args.ContentEqual(other.Args));

    public override int GetHashCode() => (MessageId, Severity, Args?.Count).GetHashCode();
}
