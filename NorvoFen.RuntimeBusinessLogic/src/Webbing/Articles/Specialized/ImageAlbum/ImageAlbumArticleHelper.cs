namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.ImageAlbum {
	/// <summary>
	/// Die Klasse enthält Konstanten für alle Key-Namen des Bildalbum-Artikels.
	/// </summary>
	public static class ImageAlbumArticleHelper {
		/// <summary>
		/// Albumobjekt-ID
		/// </summary>
		public const string KeyAlbumOid="album";
		/// <summary>
		/// slideshow
		/// </summary>
		public const string KeySlideShow="slideshow";
		/// <summary>
		/// prefix (unbenutzt)
		/// </summary>
		public const string KeyPrefix="prefix";

		/// <summary>
		/// Ausrichtung der Artikelüberschrift
		/// </summary>
		public const string KeyHeadlineAlign="headline_align";
		/// <summary>
		/// Ebene der Artikelüberschrift
		/// </summary>
		public const string KeyHeadlineLevel="headline_level";
		/// <summary>
		/// Farbe der Artikelüberschrift
		/// </summary>
		public const string KeyHeadlineColor="headline_color";
	}
}
