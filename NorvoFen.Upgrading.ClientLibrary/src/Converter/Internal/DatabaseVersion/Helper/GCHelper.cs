/*
 * Forces a full garbage collection; if GC.Collect throws, the exception is written as a trace
 * warning and not rethrown, so callers never see it.
 */
using System;
using System.Diagnostics;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

public static class GCHelper
{
    public static void SafeSimpleCollect()
    {
        try
        {
            GC.Collect();
        }
        catch(Exception ex)
        {
            Trace.TraceWarning($"Fehler in GCHelper.SafeSimpleCollect: {ex}");
        }
    }
}
