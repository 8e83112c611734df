namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions
{
	/// <summary>
	/// Bestimmt, ob die Lookup-Regeln über die Sprach-Bubble
	/// aufgelöst werden sollen.
	/// </summary>
	public enum WebStyleLookupKind
	{
		/// <summary>
		/// Der Eintrag wird nur direkt aufgelöst.
		/// </summary>
		DirectOnly,
		/// <summary>
		/// Der Eintrag wird in der Sprach-Bubble aufgelöst.
		/// </summary>
		Bubble
	}
}
