/*
 * Gives the sizing mode of a table panel column or row: absolute, relative, automatic or
 * separator. The German Description texts serve as display names.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public enum TablePanelColumnOrRowStyle
{
    [Description("Absoluter Wert")]
    Absolute = 0,

    [Description("Relativer Wert")]
    Relative = 1,

    [Description("Automatische Größe")]
    AutoSize = 2,

    [Description("Separator")]
    Separator = 3,
}
