using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common
{
    /// <summary>
    /// Page retrieve active inactive mode
    /// </summary>
    public enum PageItemRetrieveActiveMode
    {
        /// <summary>
        /// Only active items
        /// </summary>
        OnlyActive = 1,
        /// <summary>
        /// Items regardless of activity state
        /// </summary>
        ActiveAndInactive = 0,
        /// <summary>
        /// Only inactive items
        /// </summary>
        OnlyInactive = 2,
    }

    /// <summary>
    /// Explicit values 0 and 1 keep the numbers fixed if members are reordered.
    /// </summary>
    public enum PageItemType
    {
        [LocalizableDescription("Str_Description_Article", typeof(Properties.Resources))]
        Article = 0,
        [LocalizableDescription("Str_Description_Database", typeof(Properties.Resources))]
        Database = 1,
    }
}
