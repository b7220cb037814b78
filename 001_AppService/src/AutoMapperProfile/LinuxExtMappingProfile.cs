/*
 * Registers two-way maps between LinuxExt keyboard layout and discovery types and their internal
 * locale and discovery counterparts. It traces its construction time the same way the other
 * mapping profiles do. KeyboardLayout is taken from the LinuxExt namespace itself rather than
 * LinuxExt.Types, which is why both usings are needed.
 */
using LinuxExtTypes = LinuxExt.Types;
using InternalTypesDiscovery = InternalTypes.Discovery;
using InternalTypesLocale = InternalTypes.Locale;
using System.Diagnostics;
using AutoMapper;
using LinuxExt;

namespace AppService.AutoMapperProfile;

public class LinuxExtMappingProfile : Profile
{
    public LinuxExtMappingProfile()
    {
        // The timed span includes the opening trace, because the stopwatch starts first.
        Stopwatch stopwatch = Stopwatch.StartNew();
        // With no logger assigned, both traces are skipped and the three map pairs are still
        // registered.
        InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName}...", nameof(LinuxExtMappingProfile));

        // KeyboardLayout
        this
        .LogCreateMap<KeyboardLayout, InternalTypesLocale.KeyboardLayout>()
        .LogReverseMap<KeyboardLayout, InternalTypesLocale.KeyboardLayout>();
        // DiscoveryMode
        this
        .LogCreateMap<LinuxExtTypes.DiscoveryMode, InternalTypesDiscovery.DiscoveryMode>()
        .LogReverseMap<LinuxExtTypes.DiscoveryMode, InternalTypesDiscovery.DiscoveryMode>();
        // Discovery DeviceDiscoveryMethod
        this
        .LogCreateMap<LinuxExtTypes.DeviceDiscoveryMethod, InternalTypesDiscovery.DeviceDiscoveryMethod>()
        .LogReverseMap<LinuxExtTypes.DeviceDiscoveryMethod, InternalTypesDiscovery.DeviceDiscoveryMethod>();
        // Elapsed is read before Stop, so the logged time covers the three map pairs and the
        // opening trace.
        InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName} took {Time:N3}ms.", nameof(LinuxExtMappingProfile), stopwatch.Elapsed.TotalMilliseconds);
        stopwatch.Stop();
    }
}
