/*
 * Holds a variant's version string and three flags; each flag is a nullable bool, so it can be
 * left unset.
 */
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.VariantConversion
{
	public class VariantSettings
	{
		#region Properties

		public string Version { get; set; }

		public bool? IsAutomatic { get; set; }

		public bool? IsProtected { get; set; }

		public bool? ForceManuallyModified { get; set; }

		#endregion
	}
}
