namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration
{
	/// <summary>
	/// This class represents a preview rule for a configuration item.
	/// </summary>
	public sealed class LayoutConfigurationItemPreviewRule
	{
		/// <summary>
		/// Gets or sets the css selector.
		/// </summary>
		public string CssSelector { get; set; }

		/// <summary>
		/// Gets or sets the css rule.
		/// </summary>
		public string CssRule { get; set; }
	}
}
