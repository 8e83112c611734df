using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm {
	/// <summary>
	/// HTML-Formular-Element-Typen.
	/// </summary>
	public enum HtmlFormElementType {
		/// <summary>
		/// TextField HTML-FOrmular-Element.
		/// </summary>
		[LocalizableDescription("TextField",typeof(Resources))]
		[FormElement("text")]
		TextField,		// text
		/// <summary>
		/// MemoField HTML-Formular-Element.
		/// </summary>
		[LocalizableDescription("MemoField",typeof(Resources))]
		[FormElement("textarea")]
		MemoField,		// textarea
		/// <summary>
		/// ComboField HTML-Formular-Element.
		/// </summary>
		[LocalizableDescription("ComboField",typeof(Resources))]
		[FormElement("select")]
		ComboField,		// select & option
		/// <summary>
		/// RadioField HTML-Formular-Element.
		/// </summary>
		[LocalizableDescription("RadioField",typeof(Resources))]
		[FormElement("radio")]
		RadioField,		// input[type=radio]
		/// <summary>
		/// CheckField HTML-Formular-Element.
		/// </summary>
		[LocalizableDescription("CheckField",typeof(Resources))]
		[FormElement("checkbox")]
		CheckField,		// input[type=checkbox]
		/// <summary>
		/// HiddenField HTML-Formular-Element.
		/// </summary>
		[LocalizableDescription("HiddenField",typeof(Resources))]
		[FormElement("hidden")]
		HiddenField,		// input[type=hidden]
		/// <summary>
		/// DescriptionField HTML-Formular-Element.
		/// </summary>
		[LocalizableDescription("DescriptionField",typeof(Resources))]
		[FormElement("info")]
		DescriptionField,	// info Text (not an input field)
		/// <summary>
		/// SeparatorField HTML-Formular-Element.
		/// </summary>
		[LocalizableDescription("SeparatorField",typeof(Resources))]
		[FormElement("separator")]
		SeparatorField,	// Trenner
		/// <summary>
		/// FileUploadField HTML-Formular-Element.
		/// </summary>
		[LocalizableDescription("FileUploadField",typeof(Resources))]
		[FormElement("file")]
		FileUploadField,	// input type=file 
	}
}
