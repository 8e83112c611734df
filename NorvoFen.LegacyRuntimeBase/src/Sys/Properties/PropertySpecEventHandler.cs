namespace NorvoFen.LegacyRuntimeBase.Sys.Properties
{
	/// <summary>
	/// A delegate type for hooking up property specification events.
	/// </summary>
	public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
}
