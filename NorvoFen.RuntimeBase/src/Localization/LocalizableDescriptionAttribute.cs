/*
 * Description attribute that, on the first read of Description, looks up its stored text as a
 * resource key in the given resource class. It keeps the result in DescriptionValue, so later
 * reads skip the reflection.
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
public sealed class LocalizableDescriptionAttribute : DescriptionAttribute
{
	private Type _resourcesType;

	private bool _isLocalized;

	public override string Description
	{
		get
		{
			if (!_isLocalized)
			{
				ResourceManager resourceManager = _resourcesType.InvokeMember("ResourceManager", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.GetProperty, null, null, new object[0]) as ResourceManager;
				CultureInfo ci = _resourcesType.InvokeMember("Culture", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Static | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.GetProperty, null, null, new object[0]) as CultureInfo;
				// The flag is set before the lookup, so the text is translated at most once. When
				// the key has no entry, GetString returns null and Description stays null. Without
				// a ResourceManager the original text is kept.
				_isLocalized = true;
				if (resourceManager != null)
				{
					DescriptionValue = resourceManager.GetString(DescriptionValue, ci);
				}
			}
			return DescriptionValue;
		}
	}

	public LocalizableDescriptionAttribute(string description, Type resourcesType)
		: base(description)
	{
		_resourcesType = resourcesType;
	}
}
