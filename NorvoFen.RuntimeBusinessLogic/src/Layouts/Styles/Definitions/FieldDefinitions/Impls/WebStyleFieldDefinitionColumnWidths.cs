/*
 * Holds the key names for the column count and for each column's width and unit. For example,
 * string.Format(KeyColumnWidth, 2) gives "column-width-2"; the single-column pair has no index.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public static class WebStyleFieldDefinitionColumnWidths
{
    public const string KeyColumnCount = "column-count";
    public const string KeyColumnWidth = "column-width-{0}";
    public const string KeyColumnUnit = "column-width-unit-{0}";

    public const string KeyColumnWidthSingle = "width";
    public const string KeyColumnUnitSingle = "width-unit";
}
