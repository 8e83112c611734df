using System.Collections.Generic;
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.TabularData {
	/// <summary>
	/// Typen von Tabellenspalten.
	/// </summary>
	public enum TabularDataColumnType {
		/// <summary>
		/// Text.
		/// </summary>
		[Description("Text")]
		Text,
		/// <summary>
		/// Zahl.
		/// </summary>
		[Description("Zahl")]
		Numeric,
		/// <summary>
		/// Liste.
		/// </summary>
		[Description("Liste")]
		List,
		/// <summary>
		/// Datum.
		/// </summary>
		[Description("Datum")]
		Date,
		/// <summary>
		/// Grafischer HTML-Editor.
		/// </summary>
		[Description("Grafischer HTML-Editor")]
		Wysiwyg
	}
}
