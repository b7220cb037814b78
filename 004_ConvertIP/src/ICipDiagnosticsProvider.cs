/*
 * Reads and writes diagnostic settings as one DiagnosticDataCollection; a true read guarantees a
 * non-null collection.
 */
using ConvertIP.Types;
using System.Diagnostics.CodeAnalysis;

namespace ConvertIP
{
    public interface ICipDiagnosticsProvider
    {
        bool TryReadDiagnosticSettings([NotNullWhen(true)] out DiagnosticDataCollection? settings);
        bool WriteAllDiagnosticSettings(DiagnosticDataCollection diagnostics);
    }
}
