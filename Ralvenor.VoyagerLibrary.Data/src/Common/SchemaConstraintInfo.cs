namespace Ralvenor.VoyagerLibrary.Data.Common
{
	/// <summary>
	/// Describes one constraint of a table: its name, its table and its kind.
	/// </summary>
	public class SchemaConstraintInfo
	{
		public SchemaConstraintInfo(string constraintName, string tableName, SchemaConstraintType constraintType)
		{
			ConstraintName = constraintName;
			TableName = tableName;
			ConstraintType = constraintType;
		}

		public string ConstraintName { get; private set; }

		public string TableName { get; private set; }

		public SchemaConstraintType ConstraintType { get; private set; }
	}

	public enum SchemaConstraintType
	{
		PrimaryKey,
		ForeignKey
	}
}
