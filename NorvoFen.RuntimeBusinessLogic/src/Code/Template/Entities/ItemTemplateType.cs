using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Export;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Entities
{
    /// <summary>
    /// Numeric values are stored. Database lacks the marker but holds a fixed number too, so no
    /// value may change.
    /// </summary>
    public enum ItemTemplateType
    {
        Unknown = 0, // do not change, serialized
        Article = 1, // do not change, serialized
        Navigation = 2, // do not change, serialized
        WebArticleOverview = 3, // do not change, serialized
        Toc = 4, // do not change, serialized
        Database = 5,
        Form = 6 // do not change, serialized
    }
}
