using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;


namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
    /// <summary>
    /// Builds a dialog collection for dialog part dynamically to be used with the PropertyGrid control.
    /// </summary>
    public interface IDynamicDialogPartProvider
    {
        /// <summary>
        /// Allows read-only access to the current web style.
        /// </summary>
        WebStyleBase ElementStyle { get; }

        /// <summary>
        /// Allows read-write access to the style dynamically created element values.
        /// </summary>
        StringObjectDictionary ElementValues { get; }

        /// <summary>
        /// Returns the associated <see cref="WebPageItem"/> instance.
        /// </summary>
        WebPageItem PageItem { get; }
    }
}
