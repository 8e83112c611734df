namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
	/// <summary>
	/// Only RGB applies in DELTA mode; HSB and HSL take effect only with PERCENTAGE.
	/// </summary>
	public enum ParentInheritanceType
	{
		/// <summary>
		/// Color modification components are based on R, G and B components.
		/// </summary>
		RGB = 0,

		/// <summary>
		/// Is case ColorModificationMode is 
		/// ParentMode.PERCENTAGE, HSB modification mode is used, otherwise it's ignored.
		/// </summary>
		HSB,

		/// <summary>
		/// Is case ColorModificationMode is 
		/// ParentMode.PERCENTAGE, HSL modification mode is used, otherwise it's ignored.
		/// </summary>
		HSL
	}
}
