using System;
using System.Reflection;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning
{
	/// <summary>
	/// Attribute to annotate enums member fields with additional information.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
	internal sealed class AssociatedTableNameAttribute
		: Attribute
	{
		/// <summary>
		/// Name of the associated table (for versioning).
		/// </summary>
		private readonly string _versionTableName;

		/// <summary>
		/// Create a new attribute instance with the specified metadata.
		/// </summary>
		/// <param name="versionTableName">Associated versioning table name.</param>
		public AssociatedTableNameAttribute(string versionTableName)
		{
			_versionTableName = versionTableName;
		}

		/// <summary>
		/// Returns the name of the associated versioning table.
		/// </summary>
		public string VersionTableName
		{
			get
			{
				return _versionTableName;
			}
		}

		/// <summary>
		/// Returns the name of the versioning table associated with the specified enum value.
		/// </summary>
		/// <param name="value">Reference to the value to be examined.</param>
		/// <returns>Internal text value or null in case the enum is not associated to any table.</returns>
		public static string GetVersionTableName(Enum value)
		{
			// Looks the field up by name, so a combined flags value or a value with no named
			// member gives a null field and throws.
			FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
			AssociatedTableNameAttribute[] attributes = (AssociatedTableNameAttribute[])fieldInfo.GetCustomAttributes(typeof(AssociatedTableNameAttribute), false);
			if (attributes.Length > 0)
			{
				// With AllowMultiple set, several attributes may exist; only the first returned is
				// used.
				return attributes[0].VersionTableName;
			}

			return null;
		}
	}
}
