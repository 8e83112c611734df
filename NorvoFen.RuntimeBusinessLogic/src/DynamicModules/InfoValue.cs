/*
 * Plain string key/value pair used in the extra info lists of dynamic module requests and results.
 */
namespace NorvoFen.RuntimeBusinessLogic.DynamicModules
{
	public sealed class InfoValue
	{
		public string Key { get; set; }
		public string Value { get; set; }
	}
}
