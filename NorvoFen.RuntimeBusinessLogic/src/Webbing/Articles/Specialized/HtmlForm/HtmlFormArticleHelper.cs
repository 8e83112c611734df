using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm {
	/// <summary>
	/// Die Klasse enthält Konstanten für alle Key-Namen des HTML-Form-Artikels.
	/// </summary>
	public static class HtmlFormArticleHelper {
		/// <summary>
		/// Action-URL für das HTML-Formular
		/// </summary>
		public const string KeyActionUrl="action_url";
		/// <summary>
		/// E-Mail-Empfänger für das HTML-Formular
		/// </summary>
		public const string KeyEmailAddress="email_address";
		/// <summary>
		/// E-Mail-Betreff für das HTML-Formular
		/// </summary>
		public const string KeyEmailSubject="email_subject";
		/// <summary>
		/// Error-Seite bei unsauberer Verarbeitung des Formulars
		/// </summary>
		public const string KeyErrorPageUrl="error_page_url";
		/// <summary>
		/// Ziel für Error-Seite bei unsauberer Verarbeitung des Formulars
		/// </summary>
		public const string KeyErrorPageUrlTarget="error_page_target";
		/// <summary>
		/// Success-Seite bei erfolgreicher Verarbeitung des Formulars
		/// </summary>
		public const string KeySuccessPageUrl="success_page_url";
		/// <summary>
		/// Ziel f. Success-Seite bei erfolgreicher Verarbeitung des Formulars
		/// </summary>
		public const string KeySuccessPageUrlTarget="success_page_target";
		/// <summary>
		/// Key für Werte-Liste f. die Action-URL des Formulars
		/// </summary>
		public const string KeyActionUrlValues="_action_url_values";

		/// <summary>
		/// Key der Anzahl der Formular-Elemente.
		/// </summary>
		public const string KeyElementCount="element-count";

		/// <summary>
		/// Key für den Standard-Eingabetyp der Formular-Elemente.
		/// </summary>
		public const string KeyElementInputTypeDefault="_element-inputtype";
		/// <summary>
		/// Choice list for the default input type, written as Name#Value pairs joined by " :: ".
		/// </summary>
		public const string KeyElementInputTypeValues="_element-inputtype_values";

		/// <summary>
		/// The keys below are format patterns; {0} takes the element index from 1 up to the value
		/// of element-count.
		/// </summary>
		public const string KeyElementAttributes="element-attributes-{0}";
		/// <summary>
		/// Initial value the element shows before the user changes it.
		/// </summary>
		public const string KeyElementDefaultValue="element-default-{0}";
		/// <summary>
		/// Holds one of text, textarea, combo, radio, check, hidden, info, separator or file.
		/// </summary>
		public const string KeyElementType="element-type-{0}";
		/// <summary>
		/// Stored as an integer.
		/// </summary>
		public const string KeyElementWidth="element-width-{0}";
		public const string KeyElementHeight="element-height-{0}";
		/// <summary>
		/// Stored as a boolean.
		/// </summary>
		public const string KeyElementIsMultiLine="element-ismultiline-{0}";
		/// <summary>
		/// Stored as a boolean.
		/// </summary>
		public const string KeyElementIsRequired="element-isrequired-{0}";
		/// <summary>
		/// Input type for this element; the notes on HtmlForm describe it as an HTML5 input type.
		/// </summary>
		public const string KeyElementInputType="element-inputtype-{0}";
		public const string KeyElementName="element-name-{0}";
		/// <summary>
		/// One or more values; several values are separated by ';'.
		/// </summary>
		public const string KeyElementValue="element-value-{0}";
	}
}
