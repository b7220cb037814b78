using System.Diagnostics.CodeAnalysis;
using Xunit.Sdk;

namespace XUnitExt;

/// <summary>
/// Extensions for the <see cref="Assert" /> class.
/// </summary>
public static class AssertExtensions
{
    /// <summary>
    /// Verifies that the code under test does not raise the expected event.
    /// </summary>
    /// <typeparam name="TEventArgs">The type of event argument expected to be raised.</typeparam>
    /// <param name="attach">An action which attaches the event handler to the target.</param>
    /// <param name="detach">An action which detaches the event handler to the target.</param>
    /// <param name="testCode">The code to execute which should not trigger the event.</param>
    public static void NotRaises<TEventArgs>(Action<EventHandler<TEventArgs>> attach,
        Action<EventHandler<TEventArgs>> detach,
        Action testCode)
    {
        // All three arguments are checked before the handler is attached, so a null input fails
        // without touching the event source.
        GuardArgumentNotNull(nameof(attach), attach);
        GuardArgumentNotNull(nameof(detach), detach);
        GuardArgumentNotNull(nameof(testCode), testCode);

        bool result = false;

        void handler(
            object? sender,
            TEventArgs args)
        {
            result = true;
        }

        attach(handler);

        // If testCode throws, detach is skipped and that exception propagates instead of the
        // assertion failure.
        testCode();

        detach(handler);

        // Events raised after detach are not seen; only those raised while testCode runs are
        // counted.
        if (result)
        {
            throw new XunitException("AssertExtensions.NotRaises() Failure: An event was raised.");
        }
    }

    /// <summary>
    /// Verifies that the code under test does not raise the expected event.
    /// </summary>
    /// <typeparam name="TEventArgs">The type of event argument expected to be raised.</typeparam>
    /// <param name="attach">An action which attaches the event handler to the target.</param>
    /// <param name="detach">An action which detaches the event handler to the target.</param>
    /// <param name="testCode">The code to execute which should not trigger the event.</param>
    public static async Task NotRaisesAsync<TEventArgs>(
        Action<EventHandler<TEventArgs>> attach,
        Action<EventHandler<TEventArgs>> detach,
        Func<Task> testCode)
    {
        GuardArgumentNotNull(nameof(attach), attach);
        GuardArgumentNotNull(nameof(detach), detach);
        GuardArgumentNotNull(nameof(testCode), testCode);

        bool result = false;

        void handler(
            object? sender,
            TEventArgs args)
        {
            result = true;
        }

        attach(handler);

        // Only work awaited inside testCode is covered; an event fired later by work testCode did
        // not await is missed.
        await testCode();

        // As in the synchronous form, a fault in testCode skips detach.
        detach(handler);

        if (result)
        {
            throw new XunitException("AssertExtensions.NotRaisesAsync() Failure: An event was raised.");
        }
    }

    [return: NotNull]
    private static T GuardArgumentNotNull<T>(string argName, [NotNull] T? argValue)
    {
        if (argValue == null)
        {
            // A leading '@' is stripped so a verbatim identifier name reports as the plain
            // parameter name.
            throw new ArgumentNullException(argName.TrimStart('@'));
        }

        return argValue;
    }
}
