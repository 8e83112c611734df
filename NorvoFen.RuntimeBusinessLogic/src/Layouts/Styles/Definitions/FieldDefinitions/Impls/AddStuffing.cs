/*
 * Offers a three-way choice of automatic, always or never. Auto is 0, so an unset value means
 * automatic.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

public enum AddStuffing
{
    [Description("Automatisch")]
    Auto = 0,

    [Description("Immer")]
    True = 1,

    [Description("Nie")]
    False = 2,
}
