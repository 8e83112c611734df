/*
 * Carries a single executable include-filter name for a dynamic module.
 */
namespace NorvoFen.RuntimeBusinessLogic.DynamicModules
{
	public sealed class DynamicModuleExecutableInfo
	{
		public string ExeFilterIncludeName { get; set; }
	}
}
