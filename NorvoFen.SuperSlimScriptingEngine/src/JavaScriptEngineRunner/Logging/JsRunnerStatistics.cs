// Part of NorvoFen.JavaScriptEngineRunner, the product's missing script runner assembly, written here in 011 (see README).
namespace NorvoFen.JavaScriptEngineRunner.Logging
{
    /// <summary>
    /// Counters of all runners of the process (JsRunner.Statistics).
    /// </summary>
    public sealed class JsRunnerStatistics
    {
        public int TotalScriptRuns { get; set; }
    }
}
