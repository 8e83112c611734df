/*
 * Category attribute that translates its category name through a resource class given by type. It
 * reads that class's ResourceManager and Culture properties by reflection.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Text;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBase.ThreadPooling;

namespace NorvoFen.RuntimeBase.Localization;

[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
public sealed class LocalizableCategoryAttribute : CategoryAttribute
{
	private Type _resourcesType;

	public LocalizableCategoryAttribute(string category, Type resourcesType)
		: base(category)
	{
		_resourcesType = resourcesType;
	}

	protected override string GetLocalizedString(string value)
	{
		// The properties are read with a null target, as for the static properties of a generated
		// resource class. If no ResourceManager comes back, the untranslated value is returned. A
		// null Culture makes GetString use the current UI culture.
		ResourceManager resourceManager = _resourcesType.InvokeMember("ResourceManager", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.GetProperty, null, null, new object[0]) as ResourceManager;
		CultureInfo cultureInfo = _resourcesType.InvokeMember("Culture", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.GetProperty, null, null, new object[0]) as CultureInfo;
		if (resourceManager != null)
		{
			return resourceManager.GetString(value, cultureInfo);
		}
		return value;
	}
}
