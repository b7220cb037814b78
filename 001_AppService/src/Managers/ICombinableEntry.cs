namespace AppService.Managers;

/// <summary>
/// Marks a queue entry that may be dequeued together with the other entries waiting in its
/// priority list (they are packed into <see cref="ReactiveQueueEntry{TEntry}.Values"/>).
/// </summary>
internal interface ICombinableEntry
{
}
