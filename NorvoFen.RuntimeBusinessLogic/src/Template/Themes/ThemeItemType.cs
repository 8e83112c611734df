namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
	/// <summary>
	/// WARNING: numbers must not be changed as they're permanently stored as integers within .ser files!
	/// </summary>
	public enum ThemeItemType
	{
		/// <summary>
		/// Color theme item type.
		/// </summary>
		Color = 1
	}
}
