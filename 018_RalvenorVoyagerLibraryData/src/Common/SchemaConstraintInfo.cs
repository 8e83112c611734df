namespace Ralvenor.VoyagerLibrary.Data.Common
{
	/// <summary>
	/// Describes one foreign key constraint: its name, the table that holds it and the table it refers to.
	/// </summary>
	public class SchemaConstraintInfo
	{
		public SchemaConstraintInfo(string constraintName, string foreignKeyTableName, string primaryKeyTableName)
		{
			ConstraintName = constraintName;
			ForeignKeyTableName = foreignKeyTableName;
			PrimaryKeyTableName = primaryKeyTableName;
		}

		public string ConstraintName { get; private set; }

		public string ForeignKeyTableName { get; private set; }

		public string PrimaryKeyTableName { get; private set; }
	}
}
