/*
 * Immutable record of three button-pressed flags, each required at initialisation.
 */
namespace ConvertIP.Types;

public record ActionButtonState
{
    public required bool IsToggleTxRxPressed { get; init; }

    public required bool IsConfigResetPressed { get; init; }

    public required bool IsDisplayTestModePressed { get; init; }
}
