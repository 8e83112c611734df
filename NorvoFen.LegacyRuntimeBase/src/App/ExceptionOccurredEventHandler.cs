namespace NorvoFen.LegacyRuntimeBase.App
{
	/// <summary>
	/// A delegate method that is used for exception
	/// handling.
	/// </summary>
	public delegate void ExceptionOccurredEventHandler(object sender, ExceptionOccurredEventArgs args);
}
