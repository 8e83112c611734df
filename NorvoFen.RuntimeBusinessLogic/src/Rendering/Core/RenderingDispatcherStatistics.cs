/*
 * Collects timing, count and byte statistics for dispatcher calls, scripting, pages, partials,
 * render phases and file operations, and turns them into German summary lines. Each Record method
 * takes the shared lock, builds a string key and hands it to addTiming, addCounter or
 * addByteCount. Those helpers create a bucket the first time a key is seen and then add to it.
 * GetTimingSummaryLines reads every dictionary under the same lock, sorts each group and keeps
 * only its top entries.
 */
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core;

/// <summary>
/// Statistics for the most recent dispatcher invokation.
/// </summary>
[DebuggerDisplay("{DispatcherCallCount} dispatcher calls, {ScriptEngineCallCount} script engine calls.")]
public sealed class RenderingDispatcherStatistics
{
    /// <summary>
    /// One lock guards every dictionary and both call counters inside the Record methods, and the
    /// summary holds it too, so its lines come from one consistent snapshot.
    /// </summary>
    private readonly Lock _syncRoot = new();
    /// <summary>
    /// Every dictionary compares keys ordinally, so keys that differ only in case land in separate
    /// buckets.
    /// </summary>
    private readonly Dictionary<string, TimingBucket> _dispatcherTimings = new(StringComparer.Ordinal);
    private readonly Dictionary<string, ByteCounterBucket> _fileOperationByteCounters = new(StringComparer.Ordinal);
    private readonly Dictionary<string, TimingBucket> _fileOperationTimings = new(StringComparer.Ordinal);
    private readonly Dictionary<string, TimingBucket> _pageTimings = new(StringComparer.Ordinal);
    /// <summary>
    /// Holds both the aggregate partial keys and per-file keys prefixed "partial:";
    /// GetTimingSummaryLines splits them by that prefix into two lines.
    /// </summary>
    private readonly Dictionary<string, TimingBucket> _partialTimings = new(StringComparer.Ordinal);
    private readonly Dictionary<string, TimingBucket> _renderPhaseTimings = new(StringComparer.Ordinal);
    private readonly Dictionary<string, TimingBucket> _scriptTimings = new(StringComparer.Ordinal);
    private readonly Dictionary<string, CounterBucket> _scriptDomCounters = new(StringComparer.Ordinal);

    public int DispatcherCallCount { get; set; }

    public int ScriptEngineCallCount { get; set; }

    public void RecordDispatcherCall(TimeSpan elapsed)
    {
        using (_syncRoot.EnterScope())
        {
            DispatcherCallCount++;
            addTiming(_dispatcherTimings, "Dispatcher gesamt", elapsed);
        }
    }

    public void RecordFileOperationTiming(string operationType, string outcome, TimeSpan elapsed, string? originalType = null, long? sourceBytes = null)
    {
        using (_syncRoot.EnterScope())
        {
            // Example: operationType "read" and outcome "ok" give the key "read/ok".
            var key = operationType + "/" + outcome;
            addTiming(_fileOperationTimings, key, elapsed);

            // The timing above is recorded on every call, but bytes only when sourceBytes is
            // given. With 2048 bytes and originalType "png", both "read/ok" and "read/ok/png" grow
            // by 2048.
            if (sourceBytes is { } bytes)
            {
                addByteCount(_fileOperationByteCounters, key, bytes);

                if (!string.IsNullOrWhiteSpace(originalType))
                {
                    addByteCount(_fileOperationByteCounters, key + "/" + originalType, bytes);
                }
            }
        }
    }

    public void RecordPageTiming(string phaseName, TimeSpan elapsed)
    {
        using (_syncRoot.EnterScope())
        {
            addTiming(_pageTimings, phaseName, elapsed);
        }
    }

    public void RecordPartialTiming(string includeRelativeFilePath, TimeSpan elapsed, bool cacheable, bool cacheHit)
    {
        using (_syncRoot.EnterScope())
        {
            // Each call lands in exactly one of three aggregate buckets, and cacheHit only matters
            // when cacheable is true.
            addTiming(_partialTimings, cacheable
                ? cacheHit
                    ? "partialCacheable/hit"
                    : "partialCacheable/miss"
                : "partial", elapsed);

            // A blank path skips the per-file bucket, but the time still counts in the aggregate
            // bucket above.
            if (!string.IsNullOrWhiteSpace(includeRelativeFilePath))
            {
                addTiming(_partialTimings, "partial:" + includeRelativeFilePath, elapsed);
            }
        }
    }

    public void RecordRenderPhaseTiming(string phaseName, TimeSpan elapsed)
    {
        using (_syncRoot.EnterScope())
        {
            addTiming(_renderPhaseTimings, phaseName, elapsed);
        }
    }

    public void RecordScriptEngineCall(TimeSpan elapsed)
    {
        using (_syncRoot.EnterScope())
        {
            ScriptEngineCallCount++;
            addTiming(_scriptTimings, "Scripting-Makro gesamt", elapsed);
        }
    }

    public void RecordScriptEngineExecute(TimeSpan elapsed)
    {
        using (_syncRoot.EnterScope())
        {
            addTiming(_scriptTimings, "JS-Engine Execute", elapsed);
        }
    }

    public void RecordScriptRun(TimeSpan elapsed)
    {
        using (_syncRoot.EnterScope())
        {
            addTiming(_scriptTimings, "RenderingInterpreter.Run", elapsed);
        }
    }

    public void RecordScriptDomAccess(string operationName, bool? cacheHit = null)
    {
        // Blank operation names return before the lock is taken, so no counter is created for
        // them.
        if (string.IsNullOrWhiteSpace(operationName))
        {
            return;
        }

        using (_syncRoot.EnterScope())
        {
            // A null cacheHit keeps the plain name; otherwise a suffix is added, for example
            // "query/hit" or "query/miss".
            addCounter(_scriptDomCounters, cacheHit is null
                ? operationName
                : operationName + "/" + (cacheHit.Value ? "hit" : "miss"));
        }
    }

    public IReadOnlyList<string> GetTimingSummaryLines()
    {
        using (_syncRoot.EnterScope())
        {
            // This first line is always present, even when every bucket dictionary is empty.
            var lines = new List<string>
            {
                $"Dispatcher/Scripting: {DispatcherCallCount} Dispatcher-Aufrufe, {ScriptEngineCallCount} Skript-Engine-Aufrufe."
            };

            addSummaryLine(lines, "Render-Phasen", _renderPhaseTimings);
            addSummaryLine(lines, "Seiten", _pageTimings);
            addSummaryLine(lines, "Skripting", _scriptTimings);
            addCounterSummaryLine(lines, "Skript-DOM", _scriptDomCounters);
            addSummaryLine(lines, "Dispatcher", _dispatcherTimings);
            addSummaryLine(lines, "Dateioperationen", _fileOperationTimings);
            addByteCounterSummaryLine(lines, "Dateioperationen-Daten", _fileOperationByteCounters, 10);
            // The filter keeps only the aggregate partial keys here, and they are capped at the
            // default of 8 entries.
            addSummaryLine(lines, "Partials", _partialTimings.Where(pair => !pair.Key.StartsWith("partial:", StringComparison.Ordinal))
                .ToDictionary(pair => pair.Key, pair => pair.Value, StringComparer.Ordinal));
            // The 8-character "partial:" prefix is cut off with [8..], and only the 10 most
            // expensive files are shown.
            addSummaryLine(lines, "Top-Partials", _partialTimings.Where(pair => pair.Key.StartsWith("partial:", StringComparison.Ordinal))
                .ToDictionary(pair => pair.Key[8..], pair => pair.Value, StringComparer.Ordinal), 10);

            return lines;
        }
    }

    public override string ToString()
    {
        return $"{DispatcherCallCount} dispatcher calls, {ScriptEngineCallCount} script engine calls.";
    }

    private static void addSummaryLine(ICollection<string> target, string name, IReadOnlyDictionary<string, TimingBucket> buckets, int maxItems = 8)
    {
        // An empty group adds no line at all, so the summary only lists groups that have data.
        if (buckets.Count <= 0)
        {
            return;
        }

        // Sorts by total elapsed time, largest first, with ties broken by key, and keeps maxItems
        // entries. A line reads like "Seiten: load 3x/12.5 ms, max 6.0 ms".
        target.Add(name + ": " + string.Join("; ", buckets
            .OrderByDescending(static pair => pair.Value.Elapsed)
            .ThenBy(static pair => pair.Key, StringComparer.Ordinal)
            .Take(maxItems)
            .Select(static pair => $"{pair.Key} {pair.Value}")));
    }

    private static void addTiming(IDictionary<string, TimingBucket> target, string key, TimeSpan elapsed)
    {
        // A key's bucket is created on first use, so no group needs to be seeded in advance.
        if (!target.TryGetValue(key, out var bucket))
        {
            bucket = new TimingBucket();
            target[key] = bucket;
        }

        bucket.Add(elapsed);
    }

    private static void addCounterSummaryLine(ICollection<string> target, string name, IReadOnlyDictionary<string, CounterBucket> buckets, int maxItems = 12)
    {
        if (buckets.Count <= 0)
        {
            return;
        }

        // Counter groups rank by how often each operation occurred and show up to 12 entries by
        // default.
        target.Add(name + ": " + string.Join("; ", buckets
            .OrderByDescending(static pair => pair.Value.Count)
            .ThenBy(static pair => pair.Key, StringComparer.Ordinal)
            .Take(maxItems)
            .Select(static pair => $"{pair.Key} {pair.Value}")));
    }

    private static void addCounter(IDictionary<string, CounterBucket> target, string key)
    {
        if (!target.TryGetValue(key, out var bucket))
        {
            bucket = new CounterBucket();
            target[key] = bucket;
        }

        bucket.Add();
    }

    private static void addByteCounterSummaryLine(ICollection<string> target, string name, IReadOnlyDictionary<string, ByteCounterBucket> buckets, int maxItems = 8)
    {
        if (buckets.Count <= 0)
        {
            return;
        }

        // Ranks by total bytes, then by call count, then by key, so equal byte totals list the
        // busier key first.
        target.Add(name + ": " + string.Join("; ", buckets
            .OrderByDescending(static pair => pair.Value.Bytes)
            .ThenByDescending(static pair => pair.Value.Count)
            .ThenBy(static pair => pair.Key, StringComparer.Ordinal)
            .Take(maxItems)
            .Select(static pair => $"{pair.Key} {pair.Value}")));
    }

    private static void addByteCount(IDictionary<string, ByteCounterBucket> target, string key, long bytes)
    {
        if (!target.TryGetValue(key, out var bucket))
        {
            bucket = new ByteCounterBucket();
            target[key] = bucket;
        }

        bucket.Add(bytes);
    }

    private static string format(TimeSpan value)
    {
        // One decimal in invariant culture, for example 1.234 ms becomes "1.2 ms" with a dot on
        // every locale.
        return value.TotalMilliseconds.ToString("0.0", CultureInfo.InvariantCulture) + " ms";
    }

    private static string formatBytes(long value)
    {
        string[] units = ["B", "KB", "MB", "GB"];
        var number = (double)value;
        var unit = 0;
        // Divides by 1024 until the value is under 1024 or the unit is GB. For example, 1536 gives
        // "1.5 KB", 500 gives "500 B", and 2 TB stays "2048.0 GB".
        while (number >= 1024 && unit < units.Length - 1)
        {
            number /= 1024;
            unit++;
        }

        // Plain bytes are shown without decimals and larger units with one.
        return number.ToString(unit == 0 ? "0" : "0.0", CultureInfo.InvariantCulture)
            + " "
            + units[unit];
    }

    private sealed class TimingBucket
    {
        public int Count { get; private set; }

        public TimeSpan Elapsed { get; private set; }

        /// <summary>
        /// Starts at zero, so a negative duration is never taken as the maximum.
        /// </summary>
        private TimeSpan MaxElapsed { get; set; }

        public void Add(TimeSpan elapsed)
        {
            Count++;
            // Elapsed is the running sum, and the summary sorts by this sum rather than by the
            // maximum.
            Elapsed += elapsed;
            if (elapsed > MaxElapsed)
            {
                MaxElapsed = elapsed;
            }
        }

        public override string ToString()
        {
            return $"{Count}x/{format(Elapsed)}, max {format(MaxElapsed)}";
        }
    }

    private sealed class CounterBucket
    {
        public int Count { get; private set; }

        public void Add()
        {
            Count++;
        }

        public override string ToString()
        {
            return $"{Count}x";
        }
    }

    private sealed class ByteCounterBucket
    {
        public int Count { get; private set; }

        public long Bytes { get; private set; }

        public void Add(long bytes)
        {
            Count++;
            // A negative byte value adds zero to Bytes but still raises Count by one.
            Bytes += Math.Max(0L, bytes);
        }

        public override string ToString()
        {
            return $"{Count}x/{formatBytes(Bytes)}";
        }
    }
}
