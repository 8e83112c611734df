/*
 * Layout and display properties of a style field definition: sizes, label handling, line and pixel
 * treatment flags, visibility and its StyleFieldType; Height is read-only, while InitialHeight and
 * Width are settable.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public interface IWebStyleFieldDefinitionBase
	{
		double InitialHeight { get; set; }
		double Height { get; }

		bool HasLabel { get; }
		bool IsForGuiOnly { get; }
		bool HideLabel { get; set; }
		bool OccupyLabelSpace { get; set; }
		bool TreatAsSingleLine { get; set; }
		bool TreatHeightAsPixel { get; set; }

		string NameIntelligent { get; }
		double Width { get; set; }
		bool IsNonVisual { get; }
		string Label { get; }

		StyleFieldType FieldType { get; }
		bool IsInvisible { get; set; }
	}
}
