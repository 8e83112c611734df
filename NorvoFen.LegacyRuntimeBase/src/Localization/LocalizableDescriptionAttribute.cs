using System;
using System.ComponentModel;

namespace NorvoFen.LegacyRuntimeBase.Localization
{
	/// <summary>
	/// A description whose text is a resource key of the given resources class, read once.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public sealed class LocalizableDescriptionAttribute : DescriptionAttribute
	{
		private readonly Type _resourcesType;

		private bool _isLocalized;

		public LocalizableDescriptionAttribute(string description, Type resourcesType)
			: base(description)
		{
			_resourcesType = resourcesType;
		}

		public override string Description
		{
			get
			{
				if (!_isLocalized)
				{
					_isLocalized = true;
					DescriptionValue = LocalizableResourceReader.GetString(_resourcesType, DescriptionValue);
				}
				return DescriptionValue;
			}
		}
	}
}
