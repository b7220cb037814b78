/*
 * Declares one parameterless Init entry point for starting the critical services.
 */
namespace MgmtService.CriticalServices
{
    public interface ICriticalServicesStartProvider
    {
        void Init();
    }
}
