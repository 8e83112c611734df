using System;

namespace NorvoFen.LegacyRuntimeBase.Sys.Properties
{
	#region arguments for events

	/// <summary>
	/// Value has a public setter so that event handlers can replace it.
	/// </summary>
	public class PropertySpecEventArgs : EventArgs
	{
		public PropertySpecEventArgs(PropertySpec property, object val)
		{
			Property = property;
			Value = val;
		}

		public PropertySpec Property { get; private set; }

		public object Value { get; set; }
	}

	#endregion

	// these classes implement an intermediate to hold on to the various pieces of 
	// data about a CustomProperty that PropertyGrid requires to do it's thing
	// because we hold abstract references to the Type values, no assemblies are 
	// loaded until they are required, allowing us to keep things tidy
	public class PropertySpec
	{
		/// <summary>
		/// Type must not be null because its AssemblyQualifiedName is read. Category, description,
		/// default, editor and converter stay null.
		/// </summary>
		public PropertySpec(string name, Type type) : this(name, type.AssemblyQualifiedName, null, null, null, null)
		{
		}

		private PropertySpec(string name, string type, string category, string description, object defaultValue, string unique)
		{
			Name = name;
			Unique = unique;
			TypeName = type;
			Category = category;
			Description = description;
			DefaultValue = defaultValue;
			// Attributes always start as null and can only be set later through the property.
			Attributes = null;
		}

		private PropertySpec(string name, string type, string category, string description, object defaultValue, string editor, string typeConverter, string unique) : this(name, type, category, description, defaultValue, unique)
		{
			EditorTypeName = editor;
			ConverterTypeName = typeConverter;
		}

		/// <summary>
		/// A null editor or converter type becomes a null type name. The types are stored only as
		/// assembly-qualified names.
		/// </summary>
		public PropertySpec(string name, Type type, string category, string description, object defaultValue, Type editor, Type typeConverter, string unique) : this(name, type.AssemblyQualifiedName, category, description, defaultValue, editor == null ? null : editor.AssemblyQualifiedName, typeConverter == null ? null : typeConverter.AssemblyQualifiedName, unique)
		{
		}

		public Attribute[] Attributes { get; set; }

		public string Category { get; private set; }

		public string ConverterTypeName { get; private set; }

		public object DefaultValue { get; private set; }

		public string Description { get; private set; }

		public string EditorTypeName { get; private set; }

		public string Name { get; private set; }

		public string Unique { get; private set; }

		public string TypeName { get; private set; }
	}
}
