/*
 * Gives the height unit, lines or pixels; Zeilen is 0. Each member carries a localized description
 * key in StyleFieldResources as well as a plain German Description.
 */
using System.ComponentModel;

using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

public enum HeightType
{
    [LocalizableDescription("HeightType_Lines", typeof(StyleFieldResources))]
    [Description("Zeilen")]
    Zeilen,

    [LocalizableDescription("HeightType_Pixels", typeof(StyleFieldResources))]
    [Description("Pixel")]
    Pixel
}
