using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Base class of the multi-line field types: spell-checked by default, with a height in rows.
	///</summary>
	public abstract class WebStyleFieldDefinitionMultiLineBase : WebStyleFieldDefinitionBase
	{
		/// <summary>
		/// A multi-line field is four rows high unless the XML gives a height.
		/// </summary>
		private double _height = 4;

		protected WebStyleFieldDefinitionMultiLineBase(StyleFieldType fieldType, WebStyleBase style)
			: base(fieldType, style)
		{
			IncludeInSpellCheck = true;
		}

		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the initial height (rows).
		/// </summary>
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
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"], 4d);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
		}
	}
}
