using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Ralvenor.EnterpriseLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	/// <summary>
	/// Attribute to store style field type information.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
	public sealed class StyleFieldTypeInformationAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StyleFieldTypeInformationAttribute"/> class.
		/// </summary>
		/// <param name="netType">The CLR type used to
		/// represent the value of that field.</param>
		public StyleFieldTypeInformationAttribute(Type netType) {
			_netType = netType;
		}

		/// <summary>
		/// Given a style field type, returns it's <see
		///   cref="StyleFieldTypeInformationAttribute">information attribute</see>.
		/// </summary>
		/// <param name="value"><see cref="StyleFieldType">Style field type</see> to fetch attributes for.</param>
		/// <returns>
		///   <see cref="StyleFieldTypeInformationAttribute">StyleFieldType information attributes</see> holding information about the given style field type.
		/// </returns>
		public static StyleFieldTypeInformationAttribute Get(Enum value) {
			// Looks up the enum member by its name, so a value that names no declared member
			// yields a null FieldInfo and the next call throws.
			FieldInfo info = value.GetType().GetField(value.ToString());
			StyleFieldTypeInformationAttribute[] attributes = (StyleFieldTypeInformationAttribute[])
				info.GetCustomAttributes(typeof(StyleFieldTypeInformationAttribute), false);
			// AllowMultiple permits several attributes on one member, but only the first one
			// returned is used.
			if (attributes != null && attributes.Length > 0) {
				return attributes[0];
			} else {
				// A member without the attribute yields null, so callers must check the result.
				return null;
			}
		}

		/// <summary>Instantiates a new field definition type.</summary>
		/// <param name="style">The style where to associate the type to (is required).</param>
		public WebStyleFieldDefinitionBase CreateWebStyleFieldDefinitionInstance(WebStyleBase style)
		{
			// The type must be a concrete subclass of WebStyleFieldDefinitionBase, otherwise
			// instantiation is refused.
			if (WebStyleFieldDefinitionType == null || !WebStyleFieldDefinitionType.IsSubclassOf(typeof(WebStyleFieldDefinitionBase)) || WebStyleFieldDefinitionType.IsAbstract) {
				throw new Exception();
			}
			// The type also needs a public constructor taking exactly a WebStyleBase; without one
			// GetConstructor returns null and Invoke throws.
			ConstructorInfo con = WebStyleFieldDefinitionType.GetConstructor(new Type[] { typeof(WebStyleBase) });
			return (WebStyleFieldDefinitionBase) con.Invoke(new object[] { style } );
		}

		private readonly Type _netType;
		private string _typeTitle;
		private string _typeTitleResourceKey;
		private Type _typeTitleResourcesType;
		private bool _isTypeTitleLocalized;

		/// <summary>
		/// The CLR type used to serialize a field.
		/// </summary>
		public Type NetType {
			get {return _netType;}
		}

		/// <summary>
		/// The name of this TypeTitle resource key.
		/// </summary>
		public string TypeTitleResourceKey {
			get {return _typeTitleResourceKey;}
			set {_typeTitleResourceKey = value;}
		}

		/// <summary>
		/// Returns the TypeTitle resource with the given name, using the global ResourceManager for the Type of this class.
		/// </summary>
		/// <returns>The value of the resource localized for the fallbackculture, or
		/// null if the resource cannot be found in a resource set.</returns>
		public string TypeTitle {
			get {
				// The title is resolved once and cached; the flag is set before the lookup, so a
				// missing ResourceManager leaves the title null for good.
				if (!_isTypeTitleLocalized) {
					// Reads the static ResourceManager and Culture properties of the resources
					// class by reflection, so TypeTitleResourcesType must be set before the first
					// read.
					ResourceManager rs = _typeTitleResourcesType.InvokeMember("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, new object[] {}) as ResourceManager;
					CultureInfo culture = _typeTitleResourcesType.InvokeMember("Culture", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, new object[] {}) as CultureInfo;
					_isTypeTitleLocalized = true;
					if (rs != null){
						// A null culture makes the ResourceManager use the current UI culture.
						_typeTitle = rs.GetString(_typeTitleResourceKey, culture);}
				}
				return _typeTitle;
			}
		}

		/// <summary>
		/// The name of this TypeTitle resources type.
		/// </summary>
		public Type TypeTitleResourcesType {
			get {return _typeTitleResourcesType;}
			set {_typeTitleResourcesType = value;}
		}

		/// <summary>
		/// The name of the attribute string returned by the clr specification.
		/// </summary>
		public string XmlAttributeString { get; set; }

		/// <summary>
		/// Free text for people about the field type; it is not parsed.
		/// </summary>
		public string InternalInformation { get; set; }

		/// <summary>
		/// <c>true</c> if this StyleFieldType can be used for attributes.
		/// </summary>
		public bool IsUsableInAttributes { get; set; }

		/// <summary>
		/// The Type of the StyleFieldDefinition.
		/// </summary>
		public Type WebStyleFieldDefinitionType { get; set; }
	}
}
