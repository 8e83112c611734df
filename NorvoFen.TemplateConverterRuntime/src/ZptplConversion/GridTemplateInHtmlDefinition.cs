/*
 * Carries one <zp:grid> block found in HTML: its source path, exact matched text, type name,
 * mapped type and parameters.
 */
using System.Collections.Generic;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion.ZptplConversion
{
	internal sealed class GridTemplateInHtmlDefinition {
		public string LoadedFromFilePath { get; set; }
		public string FullMatch { get; set; }
		public string TypeName { get; set; }
		public GridTemplateInHtmlDefinitionExtractor.GridType Type { get; set; }
		public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();
	}
}
