namespace NorvoFen.RuntimeBusinessLogic.Template.Entities
{

	#region Enum ItemTemplateType

	/// <summary>
	/// Defines allowed types of ItemTemplate.
	/// </summary>
	/// <remarks>
	/// WARNING: numbers must not be changed as they're permanently stored as integers within .ser files!
	/// </remarks>
	public enum ItemTemplateType
	{
		/// <summary>
		/// Zero is what an unset value reads as when loaded.
		/// </summary>
		Unknown = 0,

		Article = 1,

		Navigation = 2,

		WebArticleOverview = 3,

		Toc = 4,

		Database = 5,
		
		/// <summary>
		/// New kinds must take new numbers, never reuse or reorder existing ones.
		/// </summary>
		Form = 6,
	}

	#endregion
}
