using System;
using System.ComponentModel;
using System.Linq;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration
{
	/// <summary>
	/// An <see cref="Attribute" /> that carries the unique ID of a configuration item.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public sealed class LayoutConfigurationItemUniqueIDAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the LayoutConfigurationItemUniqueID object.
		/// </summary>
		public LayoutConfigurationItemUniqueIDAttribute(string uniqueID)
		{
			UniqueID = uniqueID;
		}

		/// <summary>
		/// Gets the unique ID of the configuration item.
		/// </summary>
		public string UniqueID { get; }

		/// <summary>
		/// Gets the <see cref="LayoutConfigurationItemUniqueIDAttribute" /> of the given collection of
		/// <see cref="AttributeCollection" />.
		/// </summary>
		public static LayoutConfigurationItemUniqueIDAttribute GetAttribute(AttributeCollection attributes)
		{
			// A null collection gives null, as does a collection without this attribute. With
			// several of these attributes, the first one is returned.
			if (attributes == null) return null;

			return attributes.OfType<LayoutConfigurationItemUniqueIDAttribute>().FirstOrDefault();
		}
	}
}
