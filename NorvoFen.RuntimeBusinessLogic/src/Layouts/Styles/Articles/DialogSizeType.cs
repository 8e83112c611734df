/*
 * Unit for a dialog width or height value, pixels or percent, with localized descriptions from
 * resources; IArticleStyleLike uses it for both dimensions.
 */
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

public enum DialogSizeType
{
    [LocalizableDescription(nameof(Resources.SR_DialogSizeType_Pixel), typeof(Resources))]
    Pixel = 0,
    
    [LocalizableDescription(nameof(Resources.SR_DialogSizeType_Percentage), typeof(Resources))]
    Percentage = 1
}
