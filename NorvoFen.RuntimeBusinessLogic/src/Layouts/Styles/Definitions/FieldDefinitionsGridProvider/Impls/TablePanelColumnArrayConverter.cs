namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

/// <summary>
/// Gives the collapsed caption of the table panel's columns in the property grid, as the rows' converter does.
/// </summary>
public class TablePanelColumnArrayConverter : TablePanelRowArrayConverter
{
}
