// Part of NorvoFen.SuperSlimScriptingEngineProfiler.Helper, the product's missing profiler helper assembly, written here in 011 (see README).
using System;
using System.Collections.Concurrent;

namespace NorvoFen.SuperSlimScriptingEngineProfiler.Helper
{
    /// <summary>
    /// One script function as the profiler objects of this process recorded it: how often it was
    /// entered and the time spent in it.
    /// </summary>
    public sealed class ProfiledFunction
    {
        private static readonly ConcurrentDictionary<string, ProfiledFunction> ByName =
            new ConcurrentDictionary<string, ProfiledFunction>();

        private ProfiledFunction(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public int CallCount { get; private set; }
        public TimeSpan TotalTime { get; private set; }

        /// <summary>
        /// Null when no call of that name was recorded.
        /// </summary>
        public static ProfiledFunction Find(string name)
        {
            return ByName.TryGetValue(name, out var function) ? function : null;
        }

        internal static void Record(string name, TimeSpan elapsed)
        {
            var function = ByName.GetOrAdd(name, n => new ProfiledFunction(n));
            lock (function)
            {
                ++function.CallCount;
                function.TotalTime += elapsed;
            }
        }
    }
}
