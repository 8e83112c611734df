/*
 * Defines a single-line text box with password, maximum-length and placeholder settings, which are
 * loaded from and stored to attributes on the field's XML element after the base fields. Spell
 * checking is tied to the password flag: it starts on, the IsPassword setter turns it off for
 * passwords, and LoadValues reapplies the same rule after reading. FormatString hides password
 * values.
 */
using System.Globalization;
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions 
{
	public class WebStyleFieldDefinitionSingleLine : WebStyleFieldDefinitionBase 
	{
		private bool _isPassword;
		private int _maxCharacters;
		private string _placeholderText;

		public WebStyleFieldDefinitionSingleLine(WebStyleBase style) 
			: base(StyleFieldType.TextBoxSingleLine, style)
		{
			this.IncludeInSpellCheck = true;
		}

		#region Properties
		public override bool IsCapableOfBeingResizedInY { get { return false; } }

		public bool IsPassword
		{
			get
			{
				return this._isPassword;
			}
			set
			{
				this._isPassword = value;
				// Keeps spell checking off whenever the field is a password.
				this.IncludeInSpellCheck = !value;
			}
		}

		public int MaxCharacters
		{
			get
			{
				return this._maxCharacters;
			}
			set
			{
				this._maxCharacters = value;
			}
		}

		public string PlaceholderText
		{
			get
			{
				return this._placeholderText;
			}
			set
			{
				this._placeholderText = value;
			}
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionSingleLinePropertyGridProvider(this); }
		}
		#endregion Properties

		#region Methods
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{

				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._isPassword, root.Attributes["isPassword"], false);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._maxCharacters, root.Attributes["maxCharacters"], 0);
				XmlHelper.ReadAttribute(out this._placeholderText, root.Attributes["placeholderText"]);
			}

			// The fields are read through out parameters, which bypasses the IsPassword setter, so
			// the spell-check rule is reapplied here. Without this line a loaded password field
			// could stay spell-checked.
			this.IncludeInSpellCheck = !this._isPassword;
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			root.SetAttribute("isPassword", this._isPassword.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("maxCharacters", this._maxCharacters.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("placeholderText", this._placeholderText);
		}

		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// Password values are never rendered, and an empty string is returned in their place.
			// For other fields the base formatting applies.
			if (this._isPassword)
			{
				return string.Empty;
			}

			return base.FormatString(fieldValue, storeInformation);
		}
		#endregion Methods
	}
}
