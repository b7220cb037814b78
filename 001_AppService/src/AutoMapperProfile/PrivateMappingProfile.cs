/*
 * Registers two-way maps between the internal web folder and source settings and the web app
 * controller types, inside the same timing traces used by the other profiles. The source pair
 * joins SourceSettings to WebSourceSettings, whose names differ, so these two types map only
 * because of the explicit registration here.
 */
using InternalModuleTypesWebSettings = InternalTypes.WebSettings;
using System.Diagnostics;
using AutoMapper;
using WebAppService.Controllers;

namespace AppService.AutoMapperProfile;

public class PrivateMappingProfile : Profile
{
    public PrivateMappingProfile()
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        // A null logger skips tracing without affecting the two registrations.
        InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName}...", nameof(PrivateMappingProfile));

        // Web App Folder Setting
        this
        .LogCreateMap<InternalModuleTypesWebSettings.FolderSettings, FolderSettings>()
        .LogReverseMap<InternalModuleTypesWebSettings.FolderSettings, FolderSettings>();
        // Web App Source Setting
        this
        .LogCreateMap<InternalModuleTypesWebSettings.SourceSettings, WebSourceSettings>()
        .LogReverseMap<InternalModuleTypesWebSettings.SourceSettings, WebSourceSettings>();
        InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName} took {Time:N3}ms.", nameof(PrivateMappingProfile), stopwatch.Elapsed.TotalMilliseconds);
        stopwatch.Stop();
    }
}
