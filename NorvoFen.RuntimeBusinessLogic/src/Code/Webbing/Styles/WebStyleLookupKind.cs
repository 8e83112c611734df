namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles
{
	/// <summary>
	/// Supported style lookups flags
	/// </summary>
	public enum WebStyleLookupKind
	{
		/// <summary>
		/// Only look up the directly assigned styles
		/// </summary>
		DirectOnly,
		/// <summary>
		/// Walk the complete styles hierarchy. 
		/// </summary>
		/// <remarks>If no direct styles can be found, the bubbling algorithm tries the style's Parent for styles etc.</remarks>
		Bubble
	}
}
