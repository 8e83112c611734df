namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration
{
	/// <summary>
	/// This class represents a preview element for a configuration item.
	/// </summary>
	public sealed class LayoutConfigurationItemPreviewElement
	{
		/// <summary>
		/// Gets or sets a value indicating whether the element should be rendered.
		/// </summary>
		public bool Renders { get; set; }

		/// <summary>
		/// Gets or sets zpLeEl objects to highlight.
		/// </summary>
		public string[] ZpLeEls { get; set; }

		/// <summary>
		/// Gets or sets the name of the areas to highlight.
		/// </summary>
		public string[] AreaNames { get; set; }
	}
}
