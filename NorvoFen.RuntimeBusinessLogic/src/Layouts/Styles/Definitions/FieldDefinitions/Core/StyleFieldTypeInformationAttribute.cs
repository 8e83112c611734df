/*
 * Links StyleFieldType enum members to metadata attached as attributes: a JSON name, a lazily
 * localized title and the definition class to instantiate. StyleFieldTypeHelper converts between
 * enum values and text, accepting either the member name or the JSON name and rejecting Unknown.
 * CreateWebStyleFieldDefinitionInstance builds a field definition by reflection through a
 * constructor that takes IArticleStyleLike.
 */
using System;
using System.Reflection;
using System.Resources;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

internal static class StyleFieldTypeHelper
{
	public static string Convert(StyleFieldType type)
	{
		return StyleFieldTypeInformationAttribute.Get(type)?.JsonName ?? string.Empty;
	}

	/// <summary>
	/// Enum member names are tried first, ignoring case; the JSON names of all members are scanned
	/// only when that fails. Both paths throw for Unknown or for text that matches nothing.
	/// </summary>
	public static StyleFieldType Convert(string raw)
	{
		if (Enum.TryParse<StyleFieldType>(raw, ignoreCase: true, out var result))
		{
			if (result == StyleFieldType.Unknown)
			{
				throw new ZpRuntimeBusinessLogicException("Stil-Feldtyp „" + raw + "“ kann nicht ermittelt werden.");
			}
			return result;
		}
		StyleFieldType[] array = (StyleFieldType[])Enum.GetValues(typeof(StyleFieldType));
		foreach (StyleFieldType styleFieldType in array)
		{
			StyleFieldTypeInformationAttribute styleFieldTypeInformationAttribute = StyleFieldTypeInformationAttribute.Get(styleFieldType);
			if (styleFieldTypeInformationAttribute != null && styleFieldTypeInformationAttribute.JsonName.EqualsNoCase(raw) && styleFieldType != StyleFieldType.Unknown)
			{
				return styleFieldType;
			}
		}
		throw new ZpRuntimeBusinessLogicException("Stil-Feldtyp „" + raw + "“ kann nicht ermittelt werden.");
	}
}
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class StyleFieldTypeInformationAttribute : Attribute
{
	private bool _isTypeTitleLocalized;

	private string _typeTitle;

	public Type NetType { get; }

	public string TypeTitleResourceKey { get; set; }

	/// <summary>
	/// Resolved once. The static ResourceManager and Culture properties of TypeTitleResourcesType
	/// are read by reflection and the key is looked up. The flag is set before the lookup, so a
	/// missing resource type or manager leaves the title null, and later changes to the key or the
	/// type are not picked up.
	/// </summary>
	public string TypeTitle
	{
		get
		{
			if (!_isTypeTitleLocalized)
			{
				ResourceManager obj = (TypeTitleResourcesType?.InvokeMember("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, Array.Empty<object>()) as ResourceManager);
				System.Globalization.CultureInfo cultureInfo = TypeTitleResourcesType?.InvokeMember("Culture", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, Array.Empty<object>()) as System.Globalization.CultureInfo;
				_isTypeTitleLocalized = true;
				if (obj != null)
				{
					_typeTitle = obj.GetString(TypeTitleResourceKey ?? string.Empty, cultureInfo);
				}
			}
			return _typeTitle;
		}
	}

	public Type TypeTitleResourcesType { get; set; }

	public string InternalInformation { get; set; }

	public string JsonName { get; set; }

	public bool IsUsableInAttributes { get; set; }

	public Type WebStyleFieldDefinitionType { get; set; }

	public StyleFieldTypeInformationAttribute(Type netType)
	{
		NetType = netType;
	}

	/// <summary>
	/// Reads attributes from the enum field named by value.ToString(). A value with no matching
	/// field returns null. When several attributes are present, only the first is used.
	/// </summary>
	public static StyleFieldTypeInformationAttribute Get(Enum value)
	{
		if (value == null)
		{
			return null;
		}
		StyleFieldTypeInformationAttribute[] array = (StyleFieldTypeInformationAttribute[])value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(StyleFieldTypeInformationAttribute), inherit: false);
		if (array == null || array.Length == 0)
		{
			return null;
		}
		return array[0];
	}

	/// <summary>
	/// Throws when no concrete WebStyleFieldDefinitionBase subclass is configured. Returns null
	/// when that class has no public constructor taking IArticleStyleLike.
	/// </summary>
	public WebStyleFieldDefinitionBase CreateWebStyleFieldDefinitionInstance(IArticleStyleLike style)
	{
		ArgumentNullException.ThrowIfNull(style, "style");
		if (WebStyleFieldDefinitionType == null || !WebStyleFieldDefinitionType.IsSubclassOf(typeof(WebStyleFieldDefinitionBase)) || WebStyleFieldDefinitionType.IsAbstract)
		{
			throw new ZpRuntimeBusinessLogicException();
		}
		return (WebStyleFieldDefinitionBase)WebStyleFieldDefinitionType.GetConstructor(new Type[1] { typeof(IArticleStyleLike) })?.Invoke(new object[1] { style });
	}
}
