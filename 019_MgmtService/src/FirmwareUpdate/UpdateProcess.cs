/*
 * Runs the package validator and the local updater as Python child processes and reports whether
 * each one exited with code zero, together with the text it wrote to standard error. Both methods
 * redirect standard output and error, attach handlers that append each received line to string
 * builders, start asynchronous reading, and await exit under the caller's cancellation token. A
 * nonzero exit code adds a status line to the error text.
 */
#nullable enable

using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MgmtService.FirmwareUpdate
{
    /// <summary>
    /// Defines the firmware update process and its concurrency
    /// semantics.
    /// </summary>
    static class UpdateProcess
    {
        /// <summary>
        /// Schedules an update process.
        /// Schedule process invokes <c>local_updater.py</c>.
        /// </summary>
        public static async Task<(bool wasSuccessful, string errors)> StartUpdateProcessAsync(
            bool migrateData,
            bool noReboot,
            CancellationToken token)
        {
            var errors = new StringBuilder();
            var output = new StringBuilder();
            var hadErrors = default(bool);

            static string GetOptionalNoRebootArgument(bool noReboot)
            {
                var arg = string.Empty;
                if (noReboot)
                {
                    arg = " -nr";
                }

                return arg;
            }

            var arg = GetOptionalNoRebootArgument(noReboot);
            static string GetOptionalMigrateArgument(bool migrateData)
            {
                var arg = string.Empty;
                if (!migrateData)
                {
                    // Migration is skipped only when migrateData is false. With noReboot true and
                    // migrateData false the arguments end in "local_updater.py -nr --skip
                    // SolvitraApps_Migration".
                    arg = " --skip SolvitraApps_Migration";
                }

                return arg;
            }

            var cmdMigrateArg = GetOptionalMigrateArgument(migrateData);

            // Each optional argument carries its own leading space, so when both are empty the
            // arguments are just the script path; with noReboot true and migrateData true they end
            // in "local_updater.py -nr".
            var startInfo = new ProcessStartInfo()
            {
                FileName = "/usr/bin/python3",
                Arguments = "/data/updater/store/pkg/local_updater.py" + arg + cmdMigrateArg,
                UseShellExecute = default,
                CreateNoWindow = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            try
            {
                using var process = new Process();
                process.StartInfo = startInfo;
                // The handlers run on pool threads as lines arrive. The final callback at end of
                // stream carries null Data, and appending null adds nothing.
                process.OutputDataReceived += (sender, data) =>
                    output.Append(data.Data);

                process.ErrorDataReceived += (sender, data) =>
                {
                    // The flag latches: it turns true at the first non-empty error line, and later
                    // empty lines cannot reset it.
                    if (!hadErrors)
                    {
                        hadErrors = !string.IsNullOrEmpty(data.Data);
                    }

                    errors.Append(data.Data);
                };

                process.Start();
                // Asynchronous reading can only begin after Start. Draining both pipes
                // concurrently keeps the child from blocking on a full output buffer while we wait
                // for exit.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // If the token is cancelled, the wait throws OperationCanceledException, and the
                // catch below rethrows it to the caller.
                await process.WaitForExitAsync(token).ConfigureAwait(false);

                var successExit = default(bool);
                // For example, exit code 2 appends "Process exited with status code: 2." to the
                // errors and yields false. Success depends only on the exit code, never on whether
                // anything was written to standard error.
                if (process.ExitCode != 0)
                {
                    errors.AppendLine(FormattableString.Invariant($"Process exited with status code: {process.ExitCode}."));
                    successExit = false;
                }
                else
                {
                    successExit = true;
                }

                var ret = (successExit, errors.ToString());
                return ret;
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Schedules an update validation process.
        /// Schedule process invokes <c>validator_pkg.py</c>.
        /// </summary>
        public static async Task<(bool wasSuccessful, string errors)> StartValidationProcessAsync(CancellationToken token)
        {
            var errorsBuilder = new StringBuilder();
            var outputBuilder = new StringBuilder();

            // The validator always checks the package at the fixed path Update.pkg inside the
            // sessions directory, so the upload must already be stored there.
            var startInfo = new ProcessStartInfo()
            {
                FileName = "/usr/bin/python3",
                Arguments = "/opt/matrox/updater/validator_pkg.py -p /data/updater/Sessions/Update.pkg",
                UseShellExecute = default,
                CreateNoWindow = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            try
            {
                using var process = new Process();
                process.StartInfo = startInfo;
                process.OutputDataReceived += (sender, data) =>
                    outputBuilder.Append(data.Data);

                process.ErrorDataReceived += (sender, data) =>
                {
                    // Blank and whitespace-only error lines are dropped. Kept lines are appended
                    // without separators, so consecutive messages run together.
                    if (!string.IsNullOrWhiteSpace(data.Data))
                        errorsBuilder.Append(data.Data);
                };

                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                await process.WaitForExitAsync(token).ConfigureAwait(false);

                if (process.ExitCode != 0)
                    errorsBuilder.AppendLine(FormattableString.Invariant($"Process exited with status code: {process.ExitCode}."));

                // Only here, when the exit code is nonzero, does the error text end with a line
                // break after the status message.
                return (process.ExitCode == 0, errorsBuilder.ToString());
            }
            catch
            {
                throw;
            }
        }
    }
}
