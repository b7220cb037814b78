/*
 * Internal matching contracts: read-only string and int values, combined with a settable specific
 * reference and its flag.
 */
namespace AppService.Managers;

internal interface IMatchIntProperty
{
    int IntValue { get; }
}

internal interface IMatchProperty : IMatchStringProperty, IMatchIntProperty
{
    bool SpecificReferenceUsed { get; set; }

    object SpecificReference { get; set; }
}

internal interface IMatchStringProperty
{
    string? StringValue { get; }
}
