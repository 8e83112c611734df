/*
 * Field definition for an extended image-select field that carries two lookup IDs and an initial
 * height. The values round-trip through XML attributes: LoadValues reads widthLookupUniqueID,
 * heightLookupUniqueID and height after the base values, and StoreValues writes the same three,
 * with the height in invariant culture. Its grid provider is the extended image-select provider,
 * created anew on each access.
 */
using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionImageSelectExtended : WebStyleFieldDefinitionBase
	{
		#region Fields

		/// <summary>
		/// Initial height, held at 1 or more after loading.
		/// </summary>
		private double _height = 1;
		private string _heightLookupUniqueID = "header-image-height";
		private string _widthLookupUniqueID = "header-image-width";
		#endregion

		#region Construction

		public WebStyleFieldDefinitionImageSelectExtended(WebStyleBase style)
			: base(StyleFieldType.ImageSelectExtended, style)
		{
		}

		#endregion

		#region Properties

		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		public string WidthLookupUniqueID
		{
			get { return _widthLookupUniqueID; }
			set { _widthLookupUniqueID = value; }
		}

		public string HeightLookupUniqueID
		{
			get { return _heightLookupUniqueID; }
			set { _heightLookupUniqueID = value; }
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionImageSelectExtendedPropertyGridProvider(this); }
		}

		public override double InitialHeight
		{
			get { return _height; }
			set { _height = value; }
		}

		#endregion

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				// read props
				XmlHelper.ReadAttribute(out _widthLookupUniqueID, root.Attributes["widthLookupUniqueID"]);
				XmlHelper.ReadAttribute(out _heightLookupUniqueID, root.Attributes["heightLookupUniqueID"]);
				XmlHelper.ReadAttribute(System.Globalization.CultureInfo.InvariantCulture, out _height, root.Attributes["height"]);
			}

			// Clamps a loaded height below 1, such as 0 or -5, up to 1; a height of 2.5 stays as
			// it is.
			InitialHeight = Math.Max(1d, InitialHeight);
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);
			root.SetAttribute("widthLookupUniqueID", _widthLookupUniqueID);
			root.SetAttribute("heightLookupUniqueID", _heightLookupUniqueID);
			// Invariant culture keeps 1.5 from being written as '1,5', matching the invariant read
			// in LoadValues.
			root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Displays the stored value as a user-readable object name looked up in the non-widgets
		/// project, rather than the raw value.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			var name = ConvertHelper.ToString(fieldValue);
			name = Misc.WebHelper.GetUserReadableObjectName(name, WebProject.NonWidgetsWebProject);
			return name;
		}
	}
}
