/*
 * Logging contracts in layers: ILogTargetSimple logs plain text as message, error or warning,
 * ILogTarget adds LogLevel overloads, a write to file and an AutoBreak switch, ILogTargetAdvanced
 * adds warning alerts, and IProgressLogTarget adds progress text, stop checks and a user.
 */
namespace NorvoFen.RuntimeBusinessLogic.Logging
{
	#region ILogTarget

	public interface ILogTargetSimple
	{
		void Log(string text);

		void LogError(string text);

		void LogWarning(string text);
	}

	public interface ILogTargetAdvanced : ILogTarget
	{
		void AlertWarning(string text);
	}

	public interface ILogTarget : ILogTargetSimple
	{
		void Log(LogLevel level, string text);

		void LogError(LogLevel level, string text);

		void LogWarning(LogLevel level, string text);

		void WriteLogToFile();

		bool AutoBreak { set; }
	}

	#endregion

	#region IProgressLogTarget

	public interface IProgressLogTarget : ILogTargetAdvanced
	{
		void CheckAsyncStopProcessing();

		void SetProgressText(string text);

		void SetCompleteProgressText(string text);

		IProgressLogTargetUser User { get; set; }
	}

	#endregion
}
