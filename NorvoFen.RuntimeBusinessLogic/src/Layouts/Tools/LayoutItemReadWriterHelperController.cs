/*
 * Reads and writes one configuration item's value by unique ID, using a layout and a variant that
 * are fixed at construction; either may be null. Reads fall back from the variant to the layout's
 * stored values and then to the item's default. Writes go only into the variant.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Tools
{
	public class LayoutItemReadWriterHelperController
	{
		[DebuggerStepThrough]
		public LayoutItemReadWriterHelperController(Layout layout, LayoutVariant variant)
		{
			_Layout = layout;
			_Variant = variant;
		}

		private readonly Layout _Layout;

		private readonly LayoutVariant _Variant;

		/// <summary>
		/// Runs the formula calculation for the item first, so a formula value is current before it
		/// is read. IDs that the configuration does not know skip straight to the layout's stored
		/// values.
		/// </summary>
		public object GetItemFromLayout(string uniqueID)
		{
			var item = _Layout?.Configuration.GetItemByUniqueID(uniqueID);
			if (item != null)
			{
				_Layout.CalculateFormula(item, _Variant, _Layout?.Configuration.ConfigurationFilePath.FullName);

				var val = new LayoutVariantGetValueInfo {ItemUniqueID = item.UniqueID, Layout = _Layout};
				var var = _Variant?.GetValue(val);
				if (var == null)
				{
					var val2 = getUniqueValueFromLayout(uniqueID);
					if (val2 != null)
					{
						return val2;
					}

					return _Layout?.Configuration.GetItemByUniqueID(uniqueID)?.DefaultValue;
				}

				return var.Value;
			}

			return getUniqueValueFromLayout(uniqueID);
		}

		private object getUniqueValueFromLayout(string uniqueID)
		{
			var lav = _Layout?.Values.FirstOrDefault(v => v.UniqueID == uniqueID);
			return lav?.Value;
		}

		/// <summary>
		/// Does nothing when the ID is unknown or there is no variant.
		/// </summary>
		public void SetItemToLayout(string uniqueID, object value, bool fireChanged)
		{
			var item = _Layout?.Configuration.GetItemByUniqueID(uniqueID);
			if (item != null && _Variant != null)
			{
				//ReSharper disable once AssignNullToNotNullAttribute
				var var = _Variant.GetValue(new LayoutVariantGetValueInfo {ItemUniqueID = item.UniqueID, Layout = _Layout});

				var.Value = value == null ? null : ConvertHelper.ToString(value);
				// Marks the value as manually modified unless the item's calculated visibility is
				// None.
				var.ManuallyModified = item.GetCalculatedVisibility() != LayoutElementVisibility.None;

				if (fireChanged)
				{
					_Variant.NotifyValueChanged(new List<LayoutConfigurationItem> {item});
				}
			}
		}
	}
}
