namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.Tabs {
	/// <summary>
	/// Die Klasse enthält Konstanten für alle Key-Namen des Tabs-Artikels.
	/// </summary>
	public static class TabsArticleHelper {
		/// <summary>
		/// Hier kann die Art der Darstellung der Tabs (Parameter display) angegeben werden
		/// (wobei eine der unter "Display-Modes" angegebenen Zeichenketten zu verwenden ist).
		/// Falls nicht explizit angegeben wird der Standardschlüssel _tabs_def_mode der aufrufenden
		/// Styledata-Datei verwendet.
		/// </summary>
		public const string KeyDisplayAs="display";
		/// <summary>
		/// Hier kann, mit "#" getrennt der Wert des Parameters display ("Wert" im Namen "Wert#Parametername")
		/// sowie ein alternativer Anzeigename ("Parametername" dito) angegeben werden.
		/// 
		/// Falls dieses Feld nicht angegeben werden soll, muss der der AP-Name gleichfalls auf "_display_values" lauten.
		/// </summary>
		public const string KeyDisplayAsValues="_display_values";

		/// <summary>
		/// Die Hintergrundfarbe der aktiven Navigationsfarbe.
		/// </summary>
		public const string KeyColorBackActive="color_back_active";
		/// <summary>
		/// Die Hintergrundfarbe der Navigation.
		/// </summary>
		public const string KeyColorBackInactive="color_back_inactive";
		/// <summary>
		/// Die Textfarbe der aktiven Navigation.
		/// </summary>
		public const string KeyColorTextActive="color_text_active";
		/// <summary>
		/// Die Textfarbe der Navigation.
		/// </summary>
		public const string KeyColorTextInactive="color_text_inactive";
		/// <summary>
		/// Die Rahmenfarbe.
		/// </summary>
		public const string KeyColorBorder="color_border";

		/// <summary>
		/// Anzahl der Tabs.
		/// </summary>
		public const string KeyTabCount="tab-count";
		/// <summary>
		/// Name des Tabs.
		/// </summary>
		public const string KeyTabTitle="tab-title-{0}";
		/// <summary>
		/// Inhalt des Tabs.
		/// </summary>
		public const string KeyTabDescription="tab-content-{0}";
	}
}
