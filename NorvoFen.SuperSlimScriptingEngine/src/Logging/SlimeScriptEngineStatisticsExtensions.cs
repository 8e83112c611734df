/*
 * Writes the run count as one German line through the logger, without checking IsLoggingActive
 * itself.
 */
namespace NorvoFen.SuperSlimScriptingEngine.Logging
{
	public static class SlimeScriptEngineStatisticsExtensions
	{
		public static void Dump(this SlimeScriptEngineStatistics statistics, ISlimScriptEngineLogger logger)
		{
			logger.Log($"Statistiken — Gesamte Skript-Aufrufe: {statistics.TotalScriptRuns}.");
		}
	}
}
