/*
 * Defines a connection mode enum whose only named value is Auto.
 */
namespace InternalTypes.Device
{

    public enum ConnectionMode
    {
        Auto = 1,
    }
}
