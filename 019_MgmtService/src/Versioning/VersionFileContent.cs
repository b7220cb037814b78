/*
 * Carries an integer version and a package version string, both required init-only record
 * properties.
 */
using System;
using System.Buffers;
using System.Text.Json;
using System.ComponentModel.DataAnnotations;

namespace MgmtService.Versioning
{
    public record VersionFileContent{
        public required int Version { get; init; }
        public required string PackageVersion { get; init; }
    }
}
