namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes
{
	public enum AttributeSearchMode
	{
		/// <summary>
		/// Zero is the default, so inheritance is searched unless DoNotSearchInheritance is given.
		/// </summary>
		SearchInheritance = 0x0000,
// ReSharper disable once UnusedMember.Global
		DoNotSearchInheritance = 0x0001,
	}
}
