namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.SingleImage {
	/// <summary>
	/// Die Klasse enthält Konstanten für alle Key-Namen des Einzelbild-Artikels.
	/// </summary>
	public static class SingleImageArticleHelper {
		/// <summary>
		/// Objekt-ID des einzelnen Bildes
		/// </summary>
		public const string KeyImageOid="image";
		/// <summary>
		/// Light Box? (ja, nein)
		/// </summary>
		public const string KeyLightBox="lightbox";
		/// <summary>
		/// Optionale Klick-URL für das Bild
		/// </summary>
		public const string KeyClickUrl="clickurl";
		/// <summary>
		/// Ziel für ClickUrl
		/// </summary>
		public const string KeyClickTarget="clicktarget";
		/// <summary>
		/// Flag (yes/no) for the rel value of the click link, like KeyLightBox.
		/// </summary>
		public const string KeyClickNoFollow="clicknofollow";

		/// <summary>
		/// Style name used for this article type, rather than a key in the article's stored values.
		/// </summary>
		public const string StyleName="SingleImage";
	}
}
