namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm;

public static class HtmlFormArticleHelper
{
	//--------------------------------------------
	public const string KeyActionUrl = "action_url";
	/// <summary>
	/// Keys without an index apply to the whole form; keys containing "{0}" are per element and
	/// need string.Format.
	/// </summary>
	public const string KeyEmailAddress = "email_address";
	public const string KeyEmailSubject = "email_subject";
	public const string KeyErrorPageUrl = "error_page_url";
	public const string KeyErrorPageUrlTarget = "error_page_target";
	public const string KeySuccessPageUrl = "success_page_url";
	public const string KeySuccessPageUrlTarget = "success_page_target";
	//--------------------------------------------

	/// <summary>
	/// Speichern unter eigenem key, wegen Anzahl im Artikel
	/// </summary>
	public const string KeyActionUrlValues = "_" + KeyActionUrl + "_values";

	/// <summary>
	/// Anzahl der Elemente (int)
	/// </summary>
	public const string KeyElementCount = "element-count";

	/// <summary>
	/// Default-Attribut für die Formularelement-Typen in der Datei ArticleContentHelper (string)
	/// </summary>
	public const string KeyElementInputTypeDefault = "_element-inputtype";

	/// <summary>
	/// Minimum-, Maximum- oder Decimal-Wert für die Formularelement-Typen in der Datei ArticleContentHelper (string)
	/// </summary>
	public const string KeyElementInputTypeValues = "_element-inputtype_values";

	/// <summary>
	/// Indexed like the other element keys; format with the 1-based element number.
	/// </summary>
	public const string KeyElementID = "element-id-{0}";

	/// <summary>
	/// Attribute für das Formularelement (string)
	/// </summary>
	public const string KeyElementAttributes = "element-attributes-{0}";

	/// <summary>
	/// Standardwert für das Formularelement (string)
	/// </summary>
	public const string KeyElementDefaultValue = "element-default-{0}";

	/// <summary>
	/// Formularelement-Typ in der Datei ArticleContentHelper (string)
	/// </summary>
	public const string KeyElementType = "element-type-{0}";

	/// <summary>
	/// Breite des Formularelements (string)
	/// </summary>
	public const string KeyElementWidth = "element-width-{0}";

	/// <summary>
	/// Höhe des Formularelements (string)
	/// </summary>
	public const string KeyElementHeight = "element-height-{0}";

	/// <summary>
	/// Ist Formularelement mehrzeilig? (bool)
	/// </summary>
	public const string KeyElementIsMultiLine = "element-ismultiline-{0}";

	/// <summary>
	/// Ist Formularelement erforderlich? (bool)
	/// </summary>
	public const string KeyElementIsRequired = "element-isrequired-{0}";

	/// <summary>
	/// Eingabetyp für das Formularelement (string)
	/// </summary>
	public const string KeyElementInputType = "element-inputtype-{0}";

	/// <summary>
	/// Name für das Formularelement (string)
	/// </summary>
	public const string KeyElementName = "element-name-{0}";

	/// <summary>
	/// Wert für das Formularelement (string)
	/// </summary>
	public const string KeyElementValue = "element-value-{0}";

	/// <summary>
	/// Additional data for the form data.
	/// </summary>
	public const string KeyElementData = "element-data-{0}";
}
