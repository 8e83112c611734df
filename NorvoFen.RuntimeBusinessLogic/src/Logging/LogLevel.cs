/*
 * Five ordered levels, numbered from Lowest 0 up to Highest 4.
 */
namespace NorvoFen.RuntimeBusinessLogic.Logging
{
	#region Enum LogLevel

	public enum LogLevel
	{
		Lowest = 0,

		BelowNormal = 1,

		Normal = 2,

		AboveNormal = 3,

		Highest = 4
	}

	#endregion
}
