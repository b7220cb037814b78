/*
 * Declares a delayed reboot request and a Rebooting event that subscribers can observe.
 */
using System;

namespace MgmtService.Reboot
{
    public interface IRebootManager
    {
        event EventHandler Rebooting;
        void RebootIn(TimeSpan timeSpan);
    }
}
