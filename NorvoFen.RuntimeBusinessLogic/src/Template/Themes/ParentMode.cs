namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
	/// <summary>
	/// PERCENTAGE is 0 and is therefore the default of an unset field.
	/// </summary>
	public enum ParentMode
	{
		/// <summary>
		/// Color modification is based on percentage.
		/// </summary>
		PERCENTAGE = 0,

		/// <summary>
		/// Color modification is based as adding/removing fixed value to/from existing value.
		/// </summary>
		DELTA
	}
}
