using System.Xml;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using Ralvenor.VoyagerLibrary.Common;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a traditional label and a single line text field.
	///</summary>
	public class WebStyleFieldDefinitionSingleLine : WebStyleFieldDefinitionBase
	{
		private bool _isPassword;
		private int _maxCharacters;
		private string _placeholderText;

		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionSingleLine(WebStyleBase style)
			: base(StyleFieldType.TextBoxSingleLine, style)
		{
			// Spell checking starts on, and IsPassword and LoadValues then keep it equal to the
			// inverse of the password flag.
			IncludeInSpellCheck = true; 
		}


		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Never for this element type.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		public bool IsPassword
		{
			get { return _isPassword; }
			set
			{
				_isPassword = value;
				// Password text is excluded from the spell check, so changing this flag also
				// changes that flag.
				IncludeInSpellCheck = !value;
			}
		}

		public int MaxCharacters
		{
			get { return _maxCharacters; }
			set { _maxCharacters = value; }
		}

		public string PlaceholderText
		{
			get { return _placeholderText; }
			set { _placeholderText = value; }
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
				return new StyleFieldDefinitionSingleLinePropertyGridProvider(this);
			}
		}


		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);
			if (root.Attributes != null)
			{
				// A missing attribute defaults to false for the password flag and to 0 for the
				// maximum characters.
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _isPassword,
				                        root.Attributes["isPassword"], false);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _maxCharacters,
				                        root.Attributes["maxCharacters"], 0);
				XmlHelper.ReadAttribute(out _placeholderText, root.Attributes["placeholderText"]);
			}

			// This is set again after loading so that a loaded password flag also turns off spell
			// checking; reading the field directly skips the property setter.
			IncludeInSpellCheck = !_isPassword;
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			root.SetAttribute("isPassword", _isPassword.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("maxCharacters", _maxCharacters.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("placeholderText", _placeholderText);
		}


		/// <summary>
		/// Formats the string for a publishing project.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// Password fields are never published and always yield an empty string.
			if (_isPassword)
			{
				return string.Empty;
			}
			else
			{
				return base.FormatString(fieldValue, storeInformation);
			}
		}
	}
}
