namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement
{
	/// <summary>
	/// Retrieval flag for controlling active/inactive users
	/// </summary>
	public enum UserRetrieveActiveMode
	{
		/// <summary>
		/// Both active and inactive users 
		/// </summary>
		ActiveAndInactive,
		/// <summary>
		/// Active users only
		/// </summary>
		OnlyActive
	}
}
