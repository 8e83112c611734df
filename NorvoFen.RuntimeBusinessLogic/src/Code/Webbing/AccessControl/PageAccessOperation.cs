namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl {
	public class PageAccessOperation : AccessOperation {
		/// <summary>
		/// Private so the only instances are the static fields below; code outside cannot create
		/// other page operations.
		/// </summary>
		private PageAccessOperation(string type)
			: base(type) { }

		/// <summary>
		/// Kann die Seite und ihre Elemente bearbeiten.
		/// </summary>
		public readonly static AccessOperation EditPageItem = new PageAccessOperation("editpageitem");
		/// <summary>
		/// Kann Unter-Seiten anlegen.
		/// </summary>
		public readonly static AccessOperation AddSubPages = new PageAccessOperation("addsubpages");
	}
}
