namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.Header
{
	/// <summary>
	/// Die Klasse enthält Konstanten für alle Key-Namen des Header-Artikels.
	/// </summary>
	public static class HeaderArticleHelper {

		/// <summary>
		/// Der Key für die globale Diretive für die Dauer der Animation pro Header-Bild in Millisekunden. 
		/// </summary>
		public const string KeyDuration="duration";

		/// <summary>
		/// Der Key für die globale Diretive, welcher Effekt verwendet werden soll.
		/// </summary>
		public const string KeyEffect="effect";

		/// <summary>
		/// Den Key für die globale Diretive, ob die Header-Bilder automatisch eingeblendet werden sollen.
		/// </summary>
		public const string KeyAutoPlay="autoplay";

		/// <summary>
		/// Den Key für die localem Diretive, mit der angegeben wird, wieviele Header-Bilder und damit Header-Texte
		/// geladen wird.
		/// </summary>
		public const string KeyHeaderCount="header-count";

		/// <summary>
		/// Der Key für den Header-Text, i ist hierbei die Headerbild-ID. Dies ist
		/// kein Key für eine Direktive, sondern der Key in dem der Header-Text gespeichert
		/// wird.
		/// </summary>
		public const string KeyHeaderTitleText="header-title-{0}";

		/// <summary>
		/// Der Key für den Header-Text-Level, i ist hierbei die Headerbild-ID. Dies ist
		/// kein Key für eine Direktive, sondern der Key in dem der Header-Text-Level gespeichert
		/// wird.
		/// </summary>
		public const string KeyHeaderTitleLevel="header-title-level-{0}";

		/// <summary>
		/// Der Key für die Header-Text-Ausrichtung, i ist hierbei die Headerbild-ID. Dies ist
		/// kein Key für eine Direktive, sondern der Key in dem die Header-Text-Ausrichtung gespeichert
		/// wird.
		/// </summary>
		public const string KeyHeaderTitleAlign="header-title-align-{0}";

		/// <summary>
		/// Der Key für den Header-Text-Color, i ist hierbei die Headerbild-ID. Dies ist
		/// kein Key für eine Direktive, sondern der Key in dem der Header-Text-Color gespeichert
		/// wird.
		/// </summary>
		public const string KeyHeaderTitleColor="header-title-color-{0}";

		/// <summary>
		/// Der Key für die Beschreibung, i ist hierbei die Headerbild-ID. Dies ist
		/// kein Key für eine Direktive, sondern der Key in dem die Beschreibung. Wird
		/// aus dem Bild selbst geladen.
		/// </summary>
		public const string KeyHeaderDescription="header-description-{0}";

		/// <summary>
		/// Der Key für das Header-Bild, i ist hierbei die Headerbild-ID. Dies ist
		/// kein Key für eine Direktive, sondern der Key in dem das Headerbild gespeichert
		/// wird.
		/// </summary>
		public const string KeyHeaderImageOid="header-image-{0}";

		/// <summary>
		/// Der Key für den Klick-Link des (Header-)Bildes, i ist hierbei die Headerbild-ID. Dies ist
		/// kein Key für eine Direktive, sondern der Key in dem die der Klick-Link des Headerbildes gespeichert ist.
		/// </summary>
		public const string KeyHeaderImageClickUrl="header-image-clickurl-{0}";

		/// <summary>
		/// Der Key für das Ziel im Klick-Link des (Header-)Bildes, i ist hierbei die Headerbild-ID. 
		/// Dies ist kein Key für eine Direktive, sondern der Key in dem das Ziel im Klick-Link des Headerbildes gespeichert ist.
		/// </summary>
		public const string KeyHeaderImageClickTarget="header-image-clickurl-{0}_target";

		/// <summary>
		/// Der Key für den 'rel'-Wert im Klick-Link des (Header-)Bildes, i ist hierbei die Headerbild-ID. 
		/// Dies ist kein Key für eine Direktive, sondern der Key in dem der 'rel'-Wert im Klick-Link des Headerbildes gespeichert ist.
		/// </summary>
		public const string KeyHeaderImageClickNoFollow="header-image-clickurl-{0}_nofollow";

        /// <summary>
        /// Beschreibt die globale vertikale Ausrichtung des Crop-Abschnitts in Bildern.
        /// </summary>
        public const string AttributeKeyHeaderCropVerticalAlignmentGlobal = "header-image-crop-valign";

        /// <summary>
        /// Beschreibt die lokale vertikale Ausrichtung des Crop-Abschnitts in Bildern.
        /// </summary>
        public const string AttributeKeyHeaderCropVerticalAlignmentLocal = "header-image-crop-valign-{0}";
    }

    /// <summary>
    /// Horizontale oder vertikale Ausrichtung des Crop-Abschnitts innerhalb von Bildern.
    /// </summary>
	public enum HeaderCropRectAlignment {
        /// <summary>
        /// Ausgerichtet auf Null.
        /// </summary>
        Near = 0,
        /// <summary>
        /// Zentral ausgerichtet (Standardwert).
        /// </summary>
        Center = 1,
        /// <summary>
        /// Vom unteren Rand aus ausgerichtet.
        /// </summary>
        Far = 2
    }
}
