namespace NorvoFen.RuntimeBusinessLogic.Code.Model
{
	/// <summary>
	/// Common base type for managers. It has no state of its own.
	/// </summary>
	public class ManagerBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ManagerBase"/> class.
		/// </summary>
		public ManagerBase()
		{
		}
	}
}
