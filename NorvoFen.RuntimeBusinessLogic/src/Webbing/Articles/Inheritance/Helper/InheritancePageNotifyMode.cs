namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper {
	/// <summary>
	/// Gibt an, wann ein Redraw für die betroffene Seite angestoßen werden soll.
	/// </summary>
	public enum InheritancePageNotifyMode {
		/// <summary>
		/// Bevor eine bereits gespeicherte Seite gespeichert wird.
		/// </summary>
		BeforeStoreExisting,
		/// <summary>
		/// Nachdem eine bereits gespeicherte Seite gespeichert wurde.
		/// </summary>
		AfterStoreExisting,
		/// <summary>
		/// Nachdem eine neue Seite gespeichert wurde.
		/// </summary>
		AfterStoreNew
	}
}
