/*
 * NMOS API versions offset by one so None takes 0: V1_0 is 1 and V1_3 is 4.
 */
namespace ConvertIP.Types
{
    public enum NmosApiVersion
    {
        None = 0,
        V1_0 = 1,
        V1_1 = 2,
        V1_2 = 3,
        V1_3 = 4
    }
}
