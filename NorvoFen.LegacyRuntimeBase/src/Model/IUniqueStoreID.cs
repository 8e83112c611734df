namespace NorvoFen.LegacyRuntimeBase.Model
{
	/// <summary>
	///	Describes a database table that has a unique store id referencing
	///	a table external to this.
	/// </summary>
	public interface IUniqueStoreID
	{
		/// <summary>
		///	Gets the unique store ID.
		/// </summary>
		/// <returns>An non-empty ID or null.</returns>
		string UniqueStoreID
		{
			// Null means there is no referenced store entry; an empty string is never returned.
			get;
		}
	}
}
