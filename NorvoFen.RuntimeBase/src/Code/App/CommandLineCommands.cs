namespace NorvoFen.RuntimeBase.Code.App {
	/// <summary>
	/// The valid commands for the command line argument /Cmd:[somevalue]
	/// </summary>
	public enum CommandLineCommands {
		/// <summary>
		/// Build
		/// </summary>
		Build,
		/// <summary>
		/// Rebuild
		/// </summary>
		Rebuild,
		/// <summary>
		/// Publish
		/// </summary>
		Publish,
		/// <summary>
		/// Republish
		/// </summary>
		Republish,
		/// <summary>
		/// CompactDatabase
		/// </summary>
		CompactDatabase,
		/// <summary>
		/// ExecuteMacroScript
		/// </summary>
		ExecuteMacroScript,
		/// <summary>
		/// ExecuteCommand
		/// </summary>
		ExecuteCommand,
		/// <summary>
		/// ImportFromActiveDirectory
		/// </summary>
		ImportFromActiveDirectory,
		/// <summary>
		/// CreateDatabaseViews
		/// </summary>
		CreateDatabaseViews,
	}
}
