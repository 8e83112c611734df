namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper {
	/// <summary>
	/// Gibt an, wann ein Redraw für den betroffenen Artikel angestoßen werden soll.
	/// </summary>
	public enum InheritanceArticleNotifyMode {
		/// <summary>
		/// Bevor ein bereits gespeicherter Artikel gespeichert wird.
		/// </summary>
		BeforeStoreExisting,
		/// <summary>
		/// Nachdem ein neuer Artikel gespeichert wurde.
		/// </summary>
		AfterStoreNew,
		/// <summary>
		/// Nachdem ein bereits gespeicherter Artikel gepspeichert wurde.
		/// </summary>
		AfterStoreExisting,
		/// <summary>
		/// Nachdem ein bereits gespeicherter Artikel gelöscht wurde (nur Paragraph ist verfügbar).
		/// </summary>
		AfterDelete
	}
}
