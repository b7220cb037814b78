/*
 * Registers two-way AutoMapper maps between the USB hotkey types and the Hotkeys types for key
 * combinations, keys and dead keys. It also traces how long the profile setup takes.
 */
using AutoMapper;
using System.Diagnostics;

namespace AppService.AutoMapperProfile
{
    public class UsbMappingProfile : Profile
    {
        public UsbMappingProfile()
        {
            var sw = Stopwatch.StartNew();
            InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName}...", nameof(UsbMappingProfile));

            // The map returned by LogCreateMap is passed to LogReverseMap, so each pair is
            // registered in both directions.
            InitProfilingExtensions.LogReverseMap<NativeMethods.USB.Hotkeys.KeyCombination, Hotkeys.Types.KeyCombination>(InitProfilingExtensions.LogCreateMap<NativeMethods.USB.Hotkeys.KeyCombination, Hotkeys.Types.KeyCombination>(this));
            InitProfilingExtensions.LogReverseMap<NativeMethods.USB.Hotkeys.Key, Hotkeys.Types.Key>(InitProfilingExtensions.LogCreateMap<NativeMethods.USB.Hotkeys.Key, Hotkeys.Types.Key>(this));
            InitProfilingExtensions.LogReverseMap<NativeMethods.USB.Hotkeys.DeadKey, Hotkeys.Types.DeadKey>(InitProfilingExtensions.LogCreateMap<NativeMethods.USB.Hotkeys.DeadKey, Hotkeys.Types.DeadKey>(this));

            // Elapsed is read before Stop. Both traces are skipped when
            // InitProfilingExtensions.Logger is null.
            InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName} took {Time:N3}ms.", nameof(UsbMappingProfile), sw.Elapsed.TotalMilliseconds);
            sw.Stop();
        }
    }
}
