/*
 * Names thread pool groups; upgrading is the one listed here.
 */
namespace NorvoFen.RuntimeBusinessLogic.ThreadPooling
{
	public static class KnownThreadPoolGroupNames
	{
		public const string Upgrading = "Upgrading";
	}
}
