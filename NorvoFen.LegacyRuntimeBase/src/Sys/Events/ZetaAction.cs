namespace NorvoFen.LegacyRuntimeBase.Sys.Events
{
	/// <summary>
	/// Like <see cref="System.Action"/> but compatible with C# 2.0.
	/// </summary>
	public delegate void ZetaAction();
}
