namespace NorvoFen.RuntimeBusinessLogic.Webbing.Base
{
	/// <summary>
	/// Most simple implementation of general hierarchy (tree) interface.
	/// </summary>
	public interface IMinimumHierarchy
	{
		/// <summary>
		/// Sets the parent and persists it in one call.
		/// </summary>
		void SetAndStoreNewParent(int parentID);
	}
}
