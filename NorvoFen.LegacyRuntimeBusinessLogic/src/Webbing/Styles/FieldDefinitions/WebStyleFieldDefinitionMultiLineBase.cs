// The project's own base of the multi-line style field definitions: spell-checked by default, four rows high unless the XML gives a height.
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public abstract class WebStyleFieldDefinitionMultiLineBase : WebStyleFieldDefinitionBase
	{
		private double _height = 4;

		protected WebStyleFieldDefinitionMultiLineBase(StyleFieldType fieldType, WebStyleBase style)
			: base(fieldType, style)
		{
			IncludeInSpellCheck = true;
		}

		public override bool IsCapableOfBeingResizedInY => true;

		public override double InitialHeight
		{
			get { return _height; }
			set { _height = value; }
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);
			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);
			root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
		}
	}
}
