namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper {
	/// <summary>
	/// Gibt an, wann ein Redraw für den betroffenen Projektordner angestoßen werden soll.
	/// </summary>
	public enum InheritanceProjectFolderNotifyMode {
		/// <summary>
		/// Bevor ein bereits gespeicherter Projektordner gespeichert wird.
		/// </summary>
		BeforeStoreExisting,
		/// <summary>
		/// Nachdem ein bereits gespeicherter Projektordner gespeichert wurde.
		/// </summary>
		AfterStoreExisting
	}
}
