using System;
using System.ComponentModel;

namespace NorvoFen.LegacyRuntimeBase.Localization
{
	/// <summary>
	/// A display name that is a resource key of the given resources class, read once.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public sealed class LocalizableDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly Type _resourcesType;

		private bool _isLocalized;

		public LocalizableDisplayNameAttribute(string displayName, Type resourcesType)
			: base(displayName)
		{
			_resourcesType = resourcesType;
		}

		public override string DisplayName
		{
			get
			{
				if (!_isLocalized)
				{
					_isLocalized = true;
					DisplayNameValue = LocalizableResourceReader.GetString(_resourcesType, DisplayNameValue);
				}
				return DisplayNameValue;
			}
		}
	}
}
