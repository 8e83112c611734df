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
