namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings
{
	/// <summary>
	/// Supported Active Directory import flags
	/// </summary>
	public enum ActiveDirectoryImportMode
	{
		/// <summary>
		/// Import all accounts
		/// </summary>
		All,
		/// <summary>
		/// Only include selected accounts
		/// </summary>
		IncludeSelected,
		/// <summary>
		/// Exclude selected accounts
		/// </summary>
		ExcludeSelected
	}
}
