/*
 * Run counter shared through the logger; Execute raises it only while logging is on.
 */
namespace NorvoFen.SuperSlimScriptingEngine.Logging
{
	public sealed class SlimeScriptEngineStatistics
	{
		public int TotalScriptRuns { get; set; }
	}
}
