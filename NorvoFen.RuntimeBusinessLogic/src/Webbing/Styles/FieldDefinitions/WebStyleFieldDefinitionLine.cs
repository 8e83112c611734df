using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using Ralvenor.VoyagerLibrary.Common;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a Line (just a HR for the backend).
	///</summary>
	public class WebStyleFieldDefinitionLine : WebStyleFieldDefinitionBase
	{
		/// <summary>
		/// The height defaults to 1 and the line is shown by default; both hold until LoadValues
		/// finds the matching attributes.
		/// </summary>
		private double _height = 1;
		private bool _showLine = true;

		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionLine(WebStyleBase style)
			: base(StyleFieldType.Line, style)
		{
			Name = Properties.Resources.SR_WebStyleFieldDefinitionLine_WebStyleFieldDefinitionLine_Separator;
		}

		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Always false.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the initial height.
		/// </summary>
		public override double InitialHeight
		{
			get { return _height; }
			set { _height = value; }
		}

		/// <summary>
		/// Gets or sets whether to show a line.
		/// </summary>
		public bool ShowLine
		{
			get { return _showLine; }
			set { _showLine = value; }
		}

		/// <summary>
		/// Gets whether this field type holds HTML.
		/// </summary>
		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		/// <summary>
		/// A provider for a property grid.
		/// </summary>
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get
			{
				return new StyleFieldDefinitionLinePropertyGridProvider(this);
			}
		}

		/// <summary>
		/// True: Will not be visible at all in the user interface except in a single line.
		/// </summary>
		public override bool HasLabel
		{
			get { return false; }
		}

		/// <summary>
		/// True: Will not be visible in layouted versions.
		/// </summary>
		public override bool IsForGuiOnly
		{
			get { return true; }
		}

		/// <summary>
		/// If true, then this field type always wants to be shown in a single line editor instead of multiple editors on a page.
		/// </summary>
		public override bool TreatAsSingleLine
		{
			// Always true: the setter ignores the value passed in and forces the base flag to
			// true, so this type can never be made multi-editor.
			get { return true; }
			set
			{
				base.TreatAsSingleLine = true;
			}
		}

		public override bool WantShowLabel
		{
			get { return false; }
		}


		/// <summary>
		/// The attributes are read with the invariant culture so that a height such as 1.5
		/// round-trips the same way on every locale.
		/// </summary>
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"]);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _showLine, root.Attributes["showline"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
			// Booleans are written as "True" or "False", which is the form LoadValues reads back.
			root.SetAttribute("showline", _showLine.ToString(CultureInfo.InvariantCulture));
		}

	}

}
