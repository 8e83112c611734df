namespace NorvoFen.RuntimeBusinessLogic.Template.Entities
{
	#region Enum GridType

	/// <summary>
	/// Defines allowed types of Grid.
	/// </summary>
	/// <remarks>
	/// WARNING: numbers must not be changed as they're permanently stored as integers within .ser files!
	/// </remarks>
	public enum GridType
	{
		/// <summary>
		/// Zero is the default for an unset value, so it must never mean a real grid.
		/// </summary>
		Unknown = 0, // do not use!

		Area = 1,

		Toc = 2,

		Menu = 3,

		TopMenuItem = 4,

		XMenu = 5,

		Path = 6,

		WebArticleOverview = 7,

		Database = 8
	}

	#endregion
}
