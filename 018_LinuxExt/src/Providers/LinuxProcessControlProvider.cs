/*
 * Runs external programs and inspects or ends running processes for the other providers. Execute
 * either starts a program and returns at once, or waits for it; while waiting, it collects stdout
 * and, if asked, stderr line by line through async event handlers and two AutoResetEvents before
 * returning the text. GetProcessIdFromName instead parses a ps listing and narrows duplicate and
 * parent/child matches down to one PID. The name-based and kill methods walk the whole process
 * table from Process.GetProcesses and dispose each Process they walk. No state is kept between
 * calls apart from the logger.
 */
namespace LinuxExt.Providers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using LinuxExt.Interfaces;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Linux Process Control Provider.
    /// </summary>
    public partial class LinuxProcessControlProvider : ILinuxProcessControlProvider
    {
        /// <summary>
        /// ps prints pid, ppid and the full command for every process. The parent/child filter and
        /// GetPidFromGrepResult depend on this column order.
        /// </summary>
        private const string ProcessSearcherPath = "/bin/ps";
        private const string ProcessSearcherArguments = "-A -o pid,ppid,cmd";

        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="LinuxProcessControlProvider"/> class.
        /// </summary>
        /// <param name="loggerFactory">Logger Factory.</param>
        public LinuxProcessControlProvider(ILoggerFactory loggerFactory)
        {
            this.logger = loggerFactory.CreateLogger(this.GetType());
        }

        /// <inheritdoc/>
        public int Execute(string processPath, string args, ProcessStartType startType = ProcessStartType.Launch, string? argsToLog = null)
        {
            string standardOutput, standardError;
            // Output is discarded; with the default Launch start type, nothing is redirected
            // anyway.
            return this.Execute(processPath, args, startType, out standardOutput, false, out standardError, argsToLog);
        }

        /// <inheritdoc/>
        public int Execute(string processPath, string args, ProcessStartType startType, out string standardOutput, bool redirectError, out string standardError, string? argsToLog = null)
        {
            // argsToLog only changes what the log shows; the process always receives args.
            if (string.IsNullOrWhiteSpace(argsToLog))
            {
                argsToLog = args;
            }

            this.logger.LogTrace("[PROCESS] Executing process '{ProcessPath} {ProcessArgs}' started as {StartType} with error redirection {RedirectError}.", processPath, argsToLog, startType, redirectError);

            // Starting at 1 means that an exception caught below yields a non-zero result and
            // skips the wait in finally.
            int returnCode = 1; // Error return code in Unix is everything but 0.
            var output = new StringBuilder();
            var error = new StringBuilder();
            // Assigned up front so that Launch callers and failed starts still get empty strings.
            standardOutput = string.Empty;
            standardError = string.Empty;

            using AutoResetEvent outputWaitHandle = new AutoResetEvent(false);
            using AutoResetEvent errorWaitHandle = new AutoResetEvent(false);
            using Process process = new Process();
            try
            {
                process.StartInfo.FileName = processPath;
                process.StartInfo.Arguments = args;
                // Output is captured only in Wait mode, and stderr only when redirectError is also
                // set.
                process.StartInfo.RedirectStandardOutput = startType == ProcessStartType.Wait;
                process.StartInfo.RedirectStandardError = redirectError && startType == ProcessStartType.Wait;
                process.StartInfo.UseShellExecute = false;

                if (startType == ProcessStartType.Wait)
                {
                    process.OutputDataReceived += (sender, e) =>
                    {
                        // A null Data marks the end of the stream and releases the waiter. Empty
                        // lines take the same branch, so they are never added to the output.
                        if (string.IsNullOrEmpty(e.Data))
                        {
                            outputWaitHandle.Set();
                        }
                        else
                        {
                            output.AppendLine(e.Data);
                        }
                    };

                    if (redirectError)
                    {
                        process.ErrorDataReceived += (sender, e) =>
                        {
                            if (string.IsNullOrEmpty(e.Data))
                            {
                                // Same end-of-stream handling as stdout, applied to stderr.
                                errorWaitHandle.Set();
                            }
                            else
                            {
                                error.AppendLine(e.Data);
                            }
                        };
                    }
                    else
                    {
                        // If redirect flag is disabled, just set
                        errorWaitHandle.Set();
                    }
                }

                this.logger.LogTrace("[PROCESS] Starting process {ProcessPath} with {ProcessArgs}", processPath, argsToLog);
                // A missing or non-executable file throws here, for example as Win32Exception, and
                // is caught below.
                process.Start();

                if (startType == ProcessStartType.Wait)
                {
                    // Async reading can begin only after Start. The handlers registered above then
                    // receive each line.
                    process.BeginOutputReadLine();
                    if (redirectError)
                    {
                        process.BeginErrorReadLine();
                    }

                    this.logger.LogTrace("[PROCESS] Waiting completion of {ProcessPath} with {ProcessArgs}", processPath, argsToLog);
                    // Waits with no timeout, so a program that never exits blocks this call
                    // indefinitely.
                    process.WaitForExit();
                    returnCode = process.ExitCode;
                    this.logger.LogTrace("[PROCESS] Process {ProcessPath} with {ProcessArgs} completed with exit code {ProcessExitCode}", processPath, argsToLog, returnCode);
                }
                else
                {
                    // In Launch mode the child is not waited on, so 0 means only that it started,
                    // not that it succeeded.
                    outputWaitHandle.Set();
                    errorWaitHandle.Set();
                    returnCode = 0;
                }
            }
            catch (Exception ex) when (ex is Win32Exception || ex is ObjectDisposedException || ex is FileNotFoundException || ex is InvalidOperationException)
            {
                // Only these four exception types are caught and logged; any other type propagates
                // to the caller.
                this.logger.LogError("[PROCESS] Process {ProcessPath} with {ProcessArgs} failed to execute: {Exception}", processPath, argsToLog, ex.ToString());
            }
            finally
            {
                // Wait for both of these signals;
                if (returnCode is 0)
                {
                    // Blocks until both streams have signalled their end. This is skipped whenever
                    // returnCode is non-zero, which includes caught exceptions because returnCode
                    // keeps its initial 1.
                    outputWaitHandle.WaitOne();
                    errorWaitHandle.WaitOne();
                }
            }

            if (startType == ProcessStartType.Wait)
            {
                standardOutput = output.ToString();
                if (redirectError)
                {
                    standardError = error.ToString();
                }

                // Any stderr text is logged as an error, even when the exit code is 0.
                if (!string.IsNullOrWhiteSpace(standardError))
                {
                    this.logger.LogError("[PROCESS] Process {ProcessPath} with {ProcessArgs} stderr output: {StandardError}", processPath, argsToLog, standardError);
                }
            }

            return returnCode;
        }

        /// <inheritdoc/>
        public int? GetProcessIdFromName(string processName)
        {
            // Stays null unless exactly one line survives the filtering below.
            int? pid = null;
            var lines = new List<string>();

            using (Process process = new Process())
            {
                process.StartInfo.FileName = LinuxProcessControlProvider.ProcessSearcherPath;
                process.StartInfo.Arguments = LinuxProcessControlProvider.ProcessSearcherArguments;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;

                StreamReader? outputReader = null;
                try
                {
                    process.Start();
                    // The reader is consumed until end of stream; the ps process is not waited on
                    // separately.
                    outputReader = process.StandardOutput;
                }
                catch (Exception ex) when (ex is Win32Exception || ex is ObjectDisposedException)
                {
                    this.logger.LogError("[PROCESS] Failed in running ps command: {Exception}", ex);
                    return pid;
                }

                // Read output to find process ids matching the specified process name.
                string? line;
                while ((line = outputReader?.ReadLine()) != null)
                {
                    // This is a plain, case-sensitive substring test on the whole line, command
                    // column included, so searching for "app" also matches "myapp".
                    if (line.Contains(processName))
                    {
                        // Collapses column padding to single spaces so that splitting on ' ' gives
                        // pid, ppid and command. For example, "  123     1 /usr/bin/app -x"
                        // becomes "123 1 /usr/bin/app -x".
                        var formattedResult = LinuxProcessControlProvider.PsOutputFormattingRegex().Replace(line, " ").Trim();

                        // Store the process name and ID token
                        lines.Add(formattedResult);
                    }
                }
            }

            // Ensure that only one process ID pass the filter.
            if (lines.Count == 1)
            {
                // Filter success.
                pid = this.GetPidFromGrepResult(lines[0]);
            }
            else if (lines.Count > 1)
            {
                // Several lines matched, for example a program and the workers it started. Child
                // and duplicate lines are pruned so that one PID can be chosen.
                this.logger.LogWarning("[PROCESS] Multiple processes match {ProcessName}: {ProcessNameMatches} - removing child processes...", processName, string.Join(Environment.NewLine, lines));

                var itemsToRemove = new List<string>();

                // Index 0 is the pid column and index 1 the ppid column of each formatted line.
                int parentPidIndex = 0; // Ps results are column based
                int childPidIndex = 1; // Ps results are column based
                for (int i = 0; i < lines.Count; i++)
                {
                    for (int j = 0; j < lines.Count; j++)
                    {
                        if (i == j)
                        {
                            // Skip self match
                            continue;
                        }

                        // A limit of three parts keeps the command in one piece even when it
                        // contains spaces.
                        var firstPsColumns = lines[i].Split(new char[] { ' ' }, 3);
                        var secondPsColumns = lines[j].Split(new char[] { ' ' }, 3);

                        // Both orders of each pair are visited, but the identical string is
                        // recorded only once, and Remove later deletes one copy. Two lines "5 1
                        // app" therefore leave one "5 1 app".
                        if (lines[i] == lines[j])
                        {
                            // Duplicate - remove second
                            if (!itemsToRemove.Contains(lines[j]))
                            {
                                itemsToRemove.Add(lines[j]);
                            }
                        }
                        else
                        {
                            if (firstPsColumns.Length == 3 && secondPsColumns.Length == 3)
                            {
                                // When line i's pid equals line j's ppid, j is a child of i. For
                                // example, "100 1 app" and "101 100 app -w" drop the second line,
                                // leaving PID 100.
                                if (firstPsColumns[parentPidIndex] == secondPsColumns[childPidIndex])
                                {
                                    // Remove child.
                                    if (!itemsToRemove.Contains(lines[j]))
                                    {
                                        itemsToRemove.Add(lines[j]);
                                    }
                                }
                                else if (firstPsColumns[childPidIndex] == secondPsColumns[parentPidIndex])
                                {
                                    // Remove child.
                                    if (!itemsToRemove.Contains(lines[i]))
                                    {
                                        itemsToRemove.Add(lines[i]);
                                    }
                                }
                            }

                            // Else We just ignore lines that do not conform to ps output.
                        }
                    }
                }

                foreach (var itemToRemove in itemsToRemove)
                {
                    // List.Remove deletes only the first equal string, once for each entry in
                    // itemsToRemove.
                    lines.Remove(itemToRemove);
                }

                // If more than one line is left, the error is logged and null is returned; zero
                // matches also return null.
                if (lines.Count == 1)
                {
                    // Filter success.
                    pid = this.GetPidFromGrepResult(lines[0]);
                }
                else
                {
                    this.logger.LogError("[PROCESS] Multiple processes still match {ProcessName} after child processes were removed: {ProcessNameMatches}", processName, string.Join(Environment.NewLine, lines));
                }
            }
            else
            {
                // We do not do anything if the filter check fails.
            }

            return pid;
        }

        /// <inheritdoc/>
        public bool IsRunning(string processNameToVerify)
        {
            // Compares ProcessName exactly and case-sensitively. A process that exits during the
            // scan throws InvalidOperationException, which is skipped.
            bool isRunning = false;

            Process[] processesByName = Process.GetProcesses();
            if ((processesByName != null) && (processesByName.Length != 0))
            {
                foreach (Process process in processesByName)
                {
                    try
                    {
                        if (string.Equals(process.ProcessName, processNameToVerify))
                        {
                            isRunning = true;
                        }
                        else
                        {
                            // Do nothing.
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // Do nothing.
                    }
                    finally
                    {
                        process.Dispose();
                    }
                }
            }

            return isRunning;
        }

        /// <inheritdoc/>
        public bool IsRunning(int pid)
        {
            var result = false;

            try
            {
                // GetProcessById throws ArgumentException when no process has that id; the Process
                // it returns is disposed at once.
                Process.GetProcessById(pid).Dispose();
                result = true;
            }
            catch (ArgumentException)
            {
                // Ignore - not running.
            }
            catch (InvalidOperationException)
            {
                // Ignore - not running.
            }

            return result;
        }

        /// <inheritdoc/>
        public int GetProcessId(string processNameToVerify)
        {
            // Returns 0 when nothing matches. When several processes share the name, the last one
            // enumerated wins.
            int pId = 0;

            Process[] processesByName = Process.GetProcesses();
            if ((processesByName != null) && (processesByName.Length != 0))
            {
                foreach (Process process in processesByName)
                {
                    try
                    {
                        if (string.Equals(process.ProcessName, processNameToVerify))
                        {
                            pId = process.Id;
                        }
                        else
                        {
                            // Do nothing.
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // Do nothing.
                    }
                    finally
                    {
                        process.Dispose();
                    }
                }
            }

            return pId;
        }

        /// <inheritdoc/>
        public void Kill(int processId)
        {
            // Scans every process rather than looking the id up directly. Kill is followed by a
            // wait of up to 2000 ms, and only InvalidOperationException is caught and logged.
            Process[] processesById = Process.GetProcesses();
            if ((processesById != null) && (processesById.Length != 0))
            {
                foreach (Process process in processesById)
                {
                    try
                    {
                        if (process.Id == processId)
                        {
                            process.Kill();
                            process.WaitForExit(2000);
                        }
                        else
                        {
                            // Do nothing.
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        this.logger.LogError("[PROCESS] Failed to kill process with PID {ProcessID}: {Exception}", processId, ex);
                    }
                    finally
                    {
                        process.Dispose();
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void Kill(string processName)
        {
            // Every process with exactly this name is killed, one after another, each waited on
            // for up to 2000 ms.
            Process[] processesByName = Process.GetProcesses();
            if ((processesByName != null) && (processesByName.Length != 0))
            {
                foreach (Process process in processesByName)
                {
                    try
                    {
                        if (string.Equals(process.ProcessName, processName))
                        {
                            process.Kill();
                            process.WaitForExit(2000);
                        }
                        else
                        {
                            // Do nothing.
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        this.logger.LogError("[PROCESS] Failed to kill process with name {ProcessName}: {Exception}", processName, ex);
                    }
                    finally
                    {
                        process.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Matches one or more whitespace characters, so each run of ps column padding is replaced
        /// by a single space.
        /// </summary>
        [GeneratedRegex(@"\s+")]
        private static partial Regex PsOutputFormattingRegex();

        /// <summary>
        /// Parses the first column of a formatted ps line as the PID. Because the line was trimmed,
        /// that column is the pid; a non-numeric value is logged and gives null.
        /// </summary>
        private int? GetPidFromGrepResult(string line)
        {
            int pidIndex = 0;

            // ps syntax is column based.
            var resultColumns = line.Split(new char[] { ' ', '\t' });
            if (!int.TryParse(resultColumns[pidIndex], out var pid))
            {
                this.logger.LogError("[PROCESS] Failed to parse ps grep result! Read {ProcessID} as PID.", resultColumns[pidIndex]);
                return null;
            }

            return pid;
        }
    }
}
