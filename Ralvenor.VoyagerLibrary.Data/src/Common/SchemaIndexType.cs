namespace Ralvenor.VoyagerLibrary.Data.Common
{
	/// <summary>
	/// The kind of an index described by <see cref="SchemaIndexInfo"/>.
	/// </summary>
	public enum SchemaIndexType
	{
		Index,
		PrimaryKey,
		Unique
	}
}
