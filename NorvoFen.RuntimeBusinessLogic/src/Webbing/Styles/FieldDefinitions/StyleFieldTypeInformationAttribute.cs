using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	/// <summary>
	/// Describes a member of <see cref="StyleFieldType"/>: the CLR type of its value, its XML name, its title
	/// and the field definition class that is created for it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false)]
	public sealed class StyleFieldTypeInformationAttribute : Attribute
	{
		private string _typeTitle;
		private bool _isTypeTitleRead;

		public StyleFieldTypeInformationAttribute(Type netType)
		{
			NetType = netType;
		}

		/// <summary>
		/// The attribute of the given style field type; null if its member has none.
		/// </summary>
		public static StyleFieldTypeInformationAttribute Get(Enum value)
		{
			var field = value.GetType().GetField(value.ToString());
			return field?.GetCustomAttribute<StyleFieldTypeInformationAttribute>(false);
		}

		/// <summary>
		/// Creates the field definition of this type for the given style.
		/// </summary>
		public WebStyleFieldDefinitionBase CreateWebStyleFieldDefinitionInstance(WebStyleBase style)
		{
			if (WebStyleFieldDefinitionType == null || WebStyleFieldDefinitionType.IsAbstract ||
				!WebStyleFieldDefinitionType.IsSubclassOf(typeof(WebStyleFieldDefinitionBase)))
			{
				throw new InvalidOperationException($"No field definition type for field type with XML name '{XmlAttributeString}'.");
			}

			return (WebStyleFieldDefinitionBase)Activator.CreateInstance(WebStyleFieldDefinitionType, style);
		}

		public Type NetType { get; }

		public string TypeTitleResourceKey { get; set; }

		public Type TypeTitleResourcesType { get; set; }

		/// <summary>
		/// The title, read from the resources type's ResourceManager by the resource key.
		/// </summary>
		public string TypeTitle
		{
			get
			{
				if (!_isTypeTitleRead)
				{
					_isTypeTitleRead = true;
					const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
					var manager = TypeTitleResourcesType?.GetProperty(@"ResourceManager", flags)?.GetValue(null) as ResourceManager;
					var culture = TypeTitleResourcesType?.GetProperty(@"Culture", flags)?.GetValue(null) as CultureInfo;
					_typeTitle = manager?.GetString(TypeTitleResourceKey, culture);
				}

				return _typeTitle;
			}
		}

		public string XmlAttributeString { get; set; }

		public string InternalInformation { get; set; }

		public bool IsUsableInAttributes { get; set; }

		public Type WebStyleFieldDefinitionType { get; set; }
	}
}
