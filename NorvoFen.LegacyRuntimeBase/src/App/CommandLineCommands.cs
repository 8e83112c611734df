namespace NorvoFen.LegacyRuntimeBase.App
{
	/// <summary>
	/// This enum defines available command line commands (they are
	/// passed to Producer's executable through '/cmd ' parameter).
	/// </summary>
	public enum CommandLineCommands
	{
		/// <summary>
		/// Perform a build process.
		/// </summary>
		Build,
		/// <summary>
		/// Perform a rebuild process.
		/// </summary>
		Rebuild,
		/// <summary>
		/// Perform a publish process.
		/// </summary>
		Publish,
		/// <summary>
		/// Perform a republish process.
		/// </summary>
		Republish,
		/// <summary>
		/// Perform a database compacting process.
		/// </summary>
		CompactDatabase,
		/// <summary>
		/// Executes a external command.
		/// </summary>
		ExecuteCommand,
		/// <summary>
		/// Imports users from Active Directory.
		/// </summary>
		ImportFromActiveDirectory,
		/// <summary>
		///		Create a couple of database views.
		/// </summary>
		/// <remarks>
		///		Some views are required to build site. Others can be
		///		useful when fiddling around with the database.
		///	</remarks>
		CreateDatabaseViews
	}
}
