/*
 * A plain name and value pair of strings.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
	public sealed class Pair
	{
		public string Name
		{
			get; set;
		}

		public string Value
		{
			get; set;
		}
	}
}
