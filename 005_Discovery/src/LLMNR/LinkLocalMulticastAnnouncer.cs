/*
 * Tracks whether the link-local multicast announcer is running, driven by its settings object.
 * Start subscribes to the settings' Updated event only when those settings are active, and Stop
 * unsubscribes. Each settings update runs Stop then Start, so the Active flag is read again. One
 * lock keeps the running flag and the subscription in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Discovery.Interfaces;
using InternalTypes.Discovery;

namespace Discovery.LLMNR
{
    internal class LinkLocalMulticastAnnouncer : IDeviceDiscoveryServer
    {
        private readonly ILinkLocalMulticastAnnouncerSettings announcerSettings;

        private bool isServiceActive;

        private readonly object announcerSettingsLock = new();

        public LinkLocalMulticastAnnouncer(string name, IEnumerable<IDeviceDiscoveryClientSettings> initialSettingsList)
        {
            Name = name;
            // First throws InvalidOperationException when the list holds no announcer settings,
            // and entries of other settings types are ignored.
            announcerSettings = initialSettingsList.OfType<ILinkLocalMulticastAnnouncerSettings>().First();
        }

        public string Name { get; }

        public bool IsActive { get => isServiceActive; }

        public void Dispose()
        {
            Stop();

            GC.SuppressFinalize(this);
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        public bool Start()
        {
            lock (announcerSettingsLock)
            {
                // The running flag stops a second subscription, so repeated Start calls attach the
                // handler once. True is returned even when inactive settings leave it stopped.
                if (announcerSettings.Active && !isServiceActive)
                {
                    announcerSettings.Updated += AnnouncerSettings_Updated;

                    isServiceActive = true;
                }

                return true;
            }
        }

        public void Stop()
        {
            lock (announcerSettingsLock)
            {
                if (isServiceActive)
                {
                    isServiceActive = false;

                    announcerSettings.Updated -= AnnouncerSettings_Updated;
                }
            }
        }

        private void AnnouncerSettings_Updated(object? sender, EventArgs e)
        {
            Restart();
        }
    }
}
