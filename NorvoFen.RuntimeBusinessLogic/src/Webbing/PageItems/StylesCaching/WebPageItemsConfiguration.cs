using System;
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
    /// <summary>
    /// Marks the user category to fetch
    /// </summary>
    [Flags]
    public enum PageItemSelectCategoryType
    {
        /// <summary>
        /// Article category
        /// </summary>
        Article = 0x01,
        /// <summary>
        /// Database category
        /// </summary>
        Database = 0x02,
        /// <summary>
        /// Form category
        /// </summary>
        Form = 0x04,
        /// <summary>
        /// Widget category
        /// </summary>
        Widget = 0x08,
        /// <summary>
        /// All
        /// </summary>
        All = Article | Database | Form | Widget,
    }

    /// <summary>
    /// Not flags: a single element kind, with None = 0 as the default value. Unlike
    /// PageItemSelectCategoryType, Form is 3 here, not 0x04.
    /// </summary>
    public enum PageItemSelectElementType
    {
        None = 0,
        Article = 1,
        Database = 2,
        Form = 3,
    }
}
