/*
 * Layout of a style field in an editor: width and heights with an initial height and a pixel flag,
 * label presence and display options, single-line treatment, GUI-only and non-visual markers, a
 * label and the field type.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;

public interface IWebStyleFieldDefinitionBase
{
    double InitialHeight { get; set; }

    double Height { get; }

    bool HasLabel { get; }

    bool IsForGuiOnly { get; }

    bool ShowLabel { get; set; }

    bool OccupyLabelSpace { get; set; }

    bool TreatAsSingleLine { get; set; }

    bool TreatHeightAsPixel { get; set; }

    string NameIntelligent { get; }

    double Width { get; set; }

    bool IsNonVisual { get; }

    string Label { get; }

    StyleFieldType FieldType { get; }
}
